/*
 * Copies each target transform's world position and rotation onto its paired object whenever Sync
 * is called.
 */
using UnityEngine;


public class CutSceneObjectSync : MonoBehaviour
{
    [System.Serializable]
    public class SyncPair
    {
        public Transform obj;
        public Transform targetTransform;
    }

    [SerializeField]
    public SyncPair[] syncPairs;


    public void Sync()
    {
        for (int i = 0; i < syncPairs.Length; i++)
        {
            // A pair with either end unassigned is skipped instead of throwing, but syncPairs
            // itself must be assigned or reading Length throws.
            if (syncPairs[i].obj != null && syncPairs[i].targetTransform != null)
            {
                syncPairs[i].obj.SetPositionAndRotation(syncPairs[i].targetTransform.position, syncPairs[i].targetTransform.rotation);
            }
        }
    }
}
