/*
 * Pre-builds a fixed number of hit effect objects and reuses them. Fire takes one from the pool,
 * places it and plays it, and Update returns each finished effect to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerHitEffect : MonoBehaviour
{
    const int POOL_MAX = 20;

    [SerializeField]
    private GameObject hitEffectPrefab;

    Queue<Effect> m_Pool = new Queue<Effect>();
    List<Effect> m_ActiveList = new List<Effect>();
    List<Effect> m_RemoveList = new List<Effect>();

    class Effect
    {
        public GameObject obj;
        public ParticleSystem particle;
    }

    void Start()
    {
        for (int i = 0; i < POOL_MAX; i++)
        {
            // Each instance is parented to this object. The prefab needs a ParticleSystem at its
            // root, or Fire and Update fail on a null particle.
            GameObject obj = Instantiate(hitEffectPrefab, transform);
            ParticleSystem particle = obj.GetComponent<ParticleSystem>();

            obj.SetActive(false);

            m_Pool.Enqueue(new Effect() { obj = obj, particle = particle });
        }
    }

    public void Fire(Vector3 pos)
    {
        // When more than 20 effects are playing, or Start has not run yet, the hit is dropped with
        // a warning instead of creating another object.
        if (m_Pool.Count == 0)
        {
            Debug.LogWarning(string.Format("{0} Fire : poolが足りない", GetType()));
            return;
        }

        Effect effect = m_Pool.Dequeue();
        effect.obj.SetActive(true);
        effect.obj.transform.position = pos;
        effect.particle.Play();

        m_ActiveList.Add(effect);
    }

    void Update()
    {
        m_RemoveList.Clear();


        // Finished effects are collected first and removed afterwards, because removing items from
        // m_ActiveList inside its own foreach would throw.
        foreach (Effect a in m_ActiveList)
        {
            if (!a.particle.isPlaying)
            {
                m_RemoveList.Add(a);
            }
        }

        foreach (Effect r in m_RemoveList)
        {
            r.obj.SetActive(false);
            m_ActiveList.Remove(r);
            m_Pool.Enqueue(r);
        }
    }
}
