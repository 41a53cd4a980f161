/*
 * Switches the stage between named environments. For every other environment, Switch deactivates
 * the light root and objects. For the match, it assigns the post-process profile, sun, skybox and
 * reflection source, rebuilds the scene lightmap array, reapplies per-renderer lightmap settings
 * and activates its objects. The lightmap array in use when the component is enabled is saved and
 * put back when it is disabled.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// ステージ環境の切り替え
/// </summary>
public class StageEnvSwitcher : MonoBehaviour
{
    /// <summary>
    /// Lightmap slot and scale/offset for one renderer. lightmapIndex refers to a position in the
    /// owning environment's lightMap array.
    /// </summary>
    [System.Serializable]
    public class LightmapAttach
    {
        public Renderer renderer;
        public int lightmapIndex;
        public Vector4 lightmapScaleOffset;
    }

    [System.Serializable]
    public class LightmapData
    {
        public Texture2D lightmapColor;
        public Texture2D lightmapDir;
        public Texture2D shadowMask;
    }

    [System.Serializable]
    private class Env
    {
        public string name;
        public VolumeProfile postProcessVolumeProfile;
        public GameObject lightRoot;
        public Light sunSource;
        public Material skybox;
        public Cubemap refrection;
        public LightmapData[] lightMap;
        public GameObject[] objects;
        public LightmapAttach[] lightmapAttachs;
    }

    [SerializeField]
    private Volume m_PostProcessVolume;

    [SerializeField]
    private Env[] m_Envs;

    private UnityEngine.LightmapData[] lightmapBackup;

    private void OnEnable()
    {
        // Kept so that OnDisable can restore the lightmaps that Switch replaced.
        lightmapBackup = LightmapSettings.lightmaps;
    }

    private void OnDisable()
    {
        LightmapSettings.lightmaps = lightmapBackup;
    }


    /// <summary>
    /// 指定の環境にステージを切り替える。
    /// </summary>
    /// <param name="name">切り替え先の環境名</param>
    public void Switch(string name)
    {
        Env findEnv = null;
        for (int i = 0; i < m_Envs.Length; i++)
        {
            Env x = m_Envs[i];
            // string.CompareTo uses the current culture. If several environments share the name,
            // the last one is used and none of them is deactivated.
            if (x.name.CompareTo(name) == 0)
            {
                findEnv = x;
            }
            else
            {
                // Non-matching environments are turned off even when no name matches, which leaves
                // no environment active.
                x.lightRoot.SetActive(false);
                foreach (var o in x.objects)
                {
                    if (o.activeSelf)
                    {
                        o.SetActive(false);
                    }
                }
            }
        }

        if (findEnv != null)
        {
            m_PostProcessVolume.profile = findEnv.postProcessVolumeProfile;

            findEnv.lightRoot.SetActive(true);

            RenderSettings.sun = findEnv.sunSource;
            RenderSettings.skybox = findEnv.skybox;
            // A null cubemap falls back to skybox reflections; otherwise the cubemap becomes the
            // custom reflection.
            if (findEnv.refrection == null)
            {
                RenderSettings.defaultReflectionMode = UnityEngine.Rendering.DefaultReflectionMode.Skybox;
                RenderSettings.customReflection = null;
            }
            else
            {
                RenderSettings.defaultReflectionMode = UnityEngine.Rendering.DefaultReflectionMode.Custom;
                RenderSettings.customReflection = findEnv.refrection;
            }

            // ライトマップ適応
            UnityEngine.LightmapData[] lightMapData = new UnityEngine.LightmapData[findEnv.lightMap.Length];
            // Each switch builds a fresh array with one entry per lightMap element, in the same
            // order, so the indices in lightmapAttachs point into it.
            for (int i = 0; i < findEnv.lightMap.Length; i++)
            {
                lightMapData[i] = new UnityEngine.LightmapData();
                lightMapData[i].lightmapColor = findEnv.lightMap[i].lightmapColor;
                lightMapData[i].lightmapDir = findEnv.lightMap[i].lightmapDir;
                lightMapData[i].shadowMask = findEnv.lightMap[i].shadowMask;
            }

            LightmapSettings.lightmaps = lightMapData;
            // lightmapAttachs may be null, but each entry's renderer must be assigned.
            if (findEnv.lightmapAttachs != null)
            {
                foreach (LightmapAttach attach in findEnv.lightmapAttachs)
                {
                    Renderer r = attach.renderer;
                    r.lightmapIndex = attach.lightmapIndex;
                    r.lightmapScaleOffset = attach.lightmapScaleOffset;
                }
            }

            // Objects are activated only after the lightmaps and renderer settings are in place.
            foreach (var o in findEnv.objects)
            {
                if (!o.activeSelf)
                {
                    o.SetActive(true);
                }
            }
        }
    }
}
