/*
 * Pools that lend Unity assets, looked up either by a path string or by a generic key.
 */
namespace ChaseGame
{
    /// <summary>
    /// パス指定でアセットを借りるプール
    /// </summary>
    public interface IAssetPool<T> where T : UnityEngine.Object
    {
        T Rent(string path);
    }

    /// <summary>
    /// キー指定でアセットを借りるプール
    /// </summary>
    public interface IAssetPool<T, TKey> where T : UnityEngine.Object
    {
        T Rent(TKey path);
    }
}
