/*
 * Serialized holder for a post-process VolumeProfile, exposed read-only through Profile for
 * cut-scene code.
 */
using UnityEngine;
using UnityEngine.Rendering;


public class CutScenePostProcessData : MonoBehaviour
{
    [SerializeField]
    private VolumeProfile m_Profile;
    public VolumeProfile Profile
    {
        get
        {
            return m_Profile;
        }
    }
}
