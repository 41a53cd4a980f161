/*
 * Turns players moving through a river trigger into paint strokes and splashes. While a
 * Player-tagged collider stays inside and moves, a downward raycast on layer 4 yields a hit that
 * RiverWaveManager.Paint draws with a brush sized by vertical speed. Entering or leaving plays a
 * pooled splash and a water sound at the player. Start must build the particle pool before any
 * trigger callback uses it.
 */
using System.Collections.Generic;
using UnityEngine;

public class RiverCollisionInput : MonoBehaviour
{
    [Range(0,0.5f)]
    [SerializeField]
    float blushSizeMin = 0.01f;

    [SerializeField]
    [Range(0, 0.5f)]
    float blushSizeMax = 0.03f;

    [SerializeField]
    // 描く場所の縦横比が変わった時に使用
    [Header("描く場所の縦横比が変わった時に使用")]
    Vector2 blushScaleRate = Vector2.one;

    [SerializeField]
    ParticleSystem splashParticle;

    [SerializeField]
    RiverWaveManager inputDrawer;

    int lastActiveParticleIndex = 0;

    List<ParticleSystem> splashParticleList;

    void Awake()
    {
    }
    void Start()
    {
        splashParticleList = new List<ParticleSystem>();
        // Six stopped clones form a pool that PlaySplash cycles through, so up to six splashes can
        // play at once.
        for (int i = 0; i < 6; i++)
        {
            ParticleSystem cloneObj = Instantiate(splashParticle.gameObject, transform).GetComponent<ParticleSystem>();
            splashParticleList.Add(cloneObj);
            cloneObj.Stop();
        }
    }

    void OnDestroy()
    {
        splashParticleList.Clear();
        splashParticleList = null;
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player")
        {
            Vector3 playerVelocity = other.attachedRigidbody.velocity;
            // The brush grows with vertical speed over 5: |v.y| = 2.5 gives Lerp(0.01, 0.03, 0.5)
            // = 0.02, and speeds of 5 or more clamp to the maximum.
            float blushSizeRate = Mathf.Lerp(blushSizeMin, blushSizeMax, Mathf.Abs(playerVelocity.y / 5) );
            

            // A squared speed of 0.01 or less (under 0.1 units per second) paints nothing.
            if (playerVelocity.sqrMagnitude <= 0.01f)
            {
                //書かなくていい
                return;
            }

            // The ray looks 2.5 units down on layer 4 only. The first element of the result is
            // painted, and Paint ignores hits on colliders other than its own.
            RaycastHit[] hit = Physics.RaycastAll(other.transform.position, Vector3.down, 2.5f, 1<<4);
            if (hit != null && hit.Length != 0)
            {
                // The per-axis rate corrects for the aspect ratio of the painted area before the
                // speed-based size is applied.
                Vector2 blushScale = blushScaleRate * blushSizeRate;
                inputDrawer?.Paint(hit[0], blushScale);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            PlaySplash(other.transform.position);
            UJKAudio.Play3DSfx("SFX_BTL_WATER_LAND1", other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if(other.tag == "Player")
        {
            PlaySplash(other.transform.position);
            UJKAudio.Play3DSfx("SFX_BTL_WATER_JUMP1", other.gameObject);
        }
    }

    void PlaySplash(Vector3 pos)
    {
        if (splashParticleList.Count >= 0)
        {
            // The index advances before use, so the first splash uses clone 1 and the sequence
            // then runs 2 to 5, then 0.
            lastActiveParticleIndex++;
            lastActiveParticleIndex %= splashParticleList.Count;
            ParticleSystem effect = splashParticleList[lastActiveParticleIndex];
            // An occupied clone is restarted at the new position instead of waiting.
            if (effect.isPlaying)
            {
                effect.Stop();
            }
            effect.transform.position = pos;
            effect.Play();
        }
    }
}
