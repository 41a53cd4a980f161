/*
 * Caches loaded character icon sprites keyed by character id, so that Rent can return them
 * synchronously after a Reload coroutine has run. Reload starts one load per new, enabled id and
 * yields each load in turn. Dispose releases every cached load and empties the cache. The
 * finalizer logs an error and disposes if the cache was not emptied first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
    public class CharacterIconPool : IAssetPool<Sprite, int>
    {
        private readonly Dictionary<int, ContentsAssetLoadOperator<Sprite>> _assetCache
            = new Dictionary<int, ContentsAssetLoadOperator<Sprite>>();

        ~CharacterIconPool()
        {
            if (_assetCache.Count != 0)
            {
                Debug.LogError("Dispose呼び忘れ");
                Dispose();
            }
        }

        public IEnumerator Reload(IEnumerable<int> characters)
        {
            if(characters == null)
                yield break;

            var charaMaster = MasterDataManager.GetInstance().CharaData;
            foreach (int path in characters)
            {
                // Ids already cached are skipped, so overlapping Reload calls only load new ids,
                // and duplicates in the input are loaded once.
                if(_assetCache.ContainsKey(path))
                    continue;

                var charaParam = charaMaster.param.Find(_item => _item.charaID == path);
                // The property pattern also rejects a null match, so ids missing from master data
                // are skipped as well as disabled ones.
                if (charaParam is not { isEnable: true })
                    continue;
                
                var asset = ContentsAssetLoader.LoadCharacterIcon(path, ContentsAssetLoader.CharaSpriteVariation.HitoNormal);
                // The operation is cached before yielding, so Dispose still releases it if the
                // coroutine is stopped while waiting.
                _assetCache.Add(path, asset);
                yield return asset;
            }
        }

        public void Dispose()
        {
            foreach (ContentsAssetLoadOperator<Sprite> asset in _assetCache.Values)
            {
                asset.Release();
            }

            _assetCache.Clear();
        }

        public Sprite Rent(int path)
        {
            // Returns null for ids that were never loaded or that Reload skipped.
            return _assetCache.TryGetValue(path, out var asset) ? asset.resource : null;
        }
    }
}
