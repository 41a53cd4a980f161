/*
 * Plays or stops every ParticleSystem found under this object together, caching the list in Start.
 */
using UnityEngine;

public class SimpleEffect : MonoBehaviour {

    ParticleSystem[] m_particleSystems;

    void Start ( ) {
        m_particleSystems = transform.GetComponentsInChildren<ParticleSystem>();
    }

    public void Play() {
        // Fetches the list here if Play runs before Start, so early calls still reach the particle
        // systems.
        if (m_particleSystems == null) m_particleSystems = transform.GetComponentsInChildren<ParticleSystem>();
        foreach (var ps in m_particleSystems)
        {
            ps.Play();
        }
    }
    public void Stop() {
        if (m_particleSystems == null) m_particleSystems = transform.GetComponentsInChildren<ParticleSystem>();
        foreach ( var ps in m_particleSystems )
        {
            ps.Stop();
        }
    }
}
