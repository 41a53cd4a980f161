/*
 * Caches character image loads by character id, sprite variation and effect, so repeated requests
 * for the same key share one load operation. Load starts the operation on the first request for a
 * key, then either hands over the finished resource at once or queues the callback.
 * CacheData.Loaded delivers the queued callbacks when the operation completes. Release frees every
 * operation and empties the cache, and entries are removed nowhere else.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラクターのUIテクスチャ用キャッシュ
/// 登場する個所が ゲーム内(ローカル)と マッチングシーン(ネット)で違う為
/// どちらかでロードしてあったら、ロードして共通利用できるようにキャッシュ化する
/// 排他同期用のassetBundleキャンセルは途中で使われるかも知れないのでキャンセルしない
/// </summary>
public class CharacterImageCache : UnityEngine.Object
{
        public void Load(int idChara, ContentsAssetLoader.CharaSpriteVariation variation, string effect, System.Action<CharacterImageDataset> loaded)
        {
                var key = new System.Tuple<int, ContentsAssetLoader.CharaSpriteVariation, string>(idChara, variation, effect);
                CacheData data;
                // Existing keys reuse the stored entry even while its load is still running.
                if (m_Cache.ContainsKey(key))
                {
                    data = m_Cache[key];
                }
                else
                {
                    data = new CacheData();
                    data.idChara = idChara;
                    data.variation = variation;
                    data.loadOp = ContentsAssetLoader.LoadCharaImageDataset(idChara, variation, effect);
                    // Subscribed before the entry is stored, so Loaded can deliver callbacks
                    // queued by later requests.
                    data.loadOp.completed += data.Loaded;
                    m_Cache.Add(key, data);
                }

                // Finished loads are answered synchronously from loadOp.resource; unfinished ones
                // queue the callback.
                if (data.loadOp.callback.isFinish)
                {
                    // すでに終了してたらすぐだす
                    CallbackUtil.InvokeSafety(loaded, data.loadOp.resource);
                }
                else
                {
                    // 途中だったらリストに積んでご復唱する
                    data.loadedCb += loaded;
                }
        }

        public void Release()
        {
            Debug.Log("CharacterImageCache.Release");
                foreach (var c in m_Cache)
                {
                        c.Value.Release();
                }
                m_Cache.Clear();
        }

        // どんどん増えるとマズイ
        private Dictionary<System.Tuple<int, ContentsAssetLoader.CharaSpriteVariation, string>, CacheData> m_Cache = new Dictionary<System.Tuple<int, ContentsAssetLoader.CharaSpriteVariation, string>, CacheData>();

        private class CacheData
        {
                public int idChara;
                public ContentsAssetLoader.CharaSpriteVariation variation;
                public ContentsAssetLoadOperator<CharacterImageDataset> loadOp;
                public event System.Action<CharacterImageDataset> loadedCb;

                public void Loaded(CallbackReceiver<object, CharacterImageDataset> receiver)
                {
                        // Queued callbacks get the completion result once, and the list is then
                        // cleared so none runs twice.
                        CallbackUtil.InvokeSafety<CharacterImageDataset>(loadedCb, receiver.result2);
                        loadedCb = null;
                }

                /// <summary>
                /// Callbacks still queued when this runs are dropped.
                /// </summary>
                public void Release()
                {
                        if (loadOp != null)
                        {
                                loadOp.Release();
                        loadOp = null;
                        }
            loadedCb = null;
                }
        }
}
