/*
 * Holds wipes configured in the inspector, keyed by WipeType, and switches between them by
 * toggling their GameObjects instead of instantiating them. The table is built once in Awake, with
 * every wipe hidden. CreateWipe hides the old wipe, then shows and returns the requested one, or
 * returns null for an unknown type.
 */
using System.Collections.Generic;
using UnityEngine;

public class WipeLibrary : MonoBehaviour
{
    [System.Serializable]
    private class WipeData
    {
        public WipeBehaviour obj;
        public WipeType type = WipeType.White;
        public string param = "";
    }

    [SerializeField]
    private WipeData[] m_Wipes;

    private void Awake()
    {
        Setup();
    }

    private void Setup()
    {
        if (m_Library.Count == 0)
        {
            foreach (var data in m_Wipes)
            {
                data.obj.gameObject.SetActive(false);
                // A duplicate type in m_Wipes makes Add throw.
                m_Library.Add(data.type, data);
            }
        }
    }

    public WipeBehaviour CreateWipe(WipeType type, WipeBehaviour old)
    {
        // Passing the requested wipe as old disables and then re-enables it, which runs its
        // OnDisable and can reset its state.
        DestroyWipe(old);
        if (old != null)
        {
            old.gameObject.SetActive(false);
        }

        if (m_Library.ContainsKey(type))
        {
            var data = m_Library[type];
            data.obj.gameObject.SetActive(true);
            return data.obj;
        }

        return null;
    }

    public void DestroyWipe(WipeBehaviour obj)
    {
        if (obj != null)
        {
            obj.gameObject.SetActive(false);
        }
    }

    public string GetParam(WipeType type)
    {
        if(m_Library.ContainsKey(type))
        {
            return m_Library[type].param;
        }
        return null;
    }

    private Dictionary<WipeType, WipeData> m_Library = new Dictionary<WipeType, WipeData>();
}
