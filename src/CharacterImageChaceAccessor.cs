/*
 * Lets many components share one static CharacterImageCache through a reference count. A
 * component's first read of Cache counts one reference, creating the shared cache when the count
 * is zero. OnDestroy gives that reference back and releases the cache when the last one goes.
 * Components that never read Cache take no part in the count.
 */
using UnityEngine;

/// <summary>
/// アタッチ・キャッシュアクセサ
/// </summary>
public class CharacterImageChaceAccessor : MonoBehaviour
{
    static CharacterImageCache instance = null;
    static int cntRef = 0;
    public CharacterImageCache m_Cache = null;

    public CharacterImageCache Cache
    {
        get
        {
            // Only the first read per component counts; later reads return the stored reference.
            if (ReferenceEquals(m_Cache, null))
            {
                if (cntRef == 0)
                {
                    instance = new CharacterImageCache();
                    cntRef = 1;
                    Debug.Log("<color=red>キャッシュ生成 cntRef:" + cntRef + "</color>");
                }
                else
                {
                    cntRef++;
                    Debug.Log("<color=red>キャッシュ参照カウント+1 cntRef:" + cntRef + "</color>");
                }
                m_Cache = instance;
            }
            return m_Cache;
        }
    }

    public static CharacterImageChaceAccessor AddComponet(GameObject obj)
    {
        // Only adds the component; no cache reference is taken until Cache is read.
        var instance = obj.AddComponent<CharacterImageChaceAccessor>();

        return instance;
    }

    private void OnDestroy()
    {
        // e.g. two components that read Cache give a count of 2; destroying one leaves 1, and
        // destroying the other releases the cache and clears the static instance.
        if (!ReferenceEquals(m_Cache, null))
        {
            cntRef--;
            if (cntRef == 0)
            {
                instance.Release();
                instance = null;
                Debug.Log("<color=red>キャッシュ開放</color>");
            }
            else
            {
                Debug.Log("<color=red>キャッシュ参照カウント-1 cntRef:" + cntRef + "</color>");
            }
            m_Cache = null;
        }
    }
}
