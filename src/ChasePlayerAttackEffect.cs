/*
 * Collects the particle systems under this object's direct children into a name lookup, so that
 * attacks can start an effect by child name. The lookup is rebuilt on each enable and emptied on
 * disable.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChasePlayerAttackEffect : MonoBehaviour
{
    /// <summary>
    /// Keyed by the direct child's name, even when the particle system sits on a deeper descendant.
    /// </summary>
    private Dictionary<string, ParticleSystem> m_Effects = new Dictionary<string, ParticleSystem>();

    void OnEnable()
    {
        m_Effects.Clear();

        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child_Trf = transform.GetChild(i);
            string childName = child_Trf.name;

            ParticleSystem effect = child_Trf.GetComponent<ParticleSystem>();

            //GetComponech<ParticleSysytem>でparticleSystemが登録されていなかったので、
            //不安ではあるがGetComponentInChildrenで再度取得しに行く
            if (effect == null)
            {
                effect = child_Trf.GetComponentInChildren<ParticleSystem>();
            }

            if (effect != null)
            {
                // Two direct children with the same name make Dictionary.Add throw. Stopping each
                // effect right away keeps it from showing until PlayEffect asks for it.
                m_Effects.Add(childName, effect);
                effect.Stop();
            }
        }
    }

    void OnDisable()
    {
        m_Effects.Clear();
    }

    public void PlayEffect(string effectName)
    {
        // An unknown name does nothing, as does any call while the object is disabled and the
        // lookup is empty.
        if (m_Effects.ContainsKey(effectName) == true)
        {
            m_Effects[effectName].Play();
        }
    }
}
