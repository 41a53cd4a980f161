/*
 * Gives this renderer's own material instance the wave height texture from RiverWaveManager once
 * it is ready, together with a UV scale relating the wave area to the water surface. Awake
 * subscribes to OnReady so the texture arrives when the manager's Start runs. OnDestroy
 * unsubscribes and destroys the material instance.
 */
using UnityEngine;

public class WaterWave : MonoBehaviour
{
    [SerializeField]
    RiverWaveManager waveInputDrawer;

    private int waveInputTexturePropertyId;
    private int hitBoxScalePropertyId;

    Material waterMaterial;

    void Awake()
    {
        // Renderer.material returns a per-renderer instance, which is why OnDestroy destroys it.
        waterMaterial = GetComponent<Renderer>().material;

        InitPropertyId();

        waveInputDrawer.OnReady += SetWaveHeightTexrture;
    }

    private void OnDestroy()
    {
        Destroy(waterMaterial);
        waterMaterial = null;

        waveInputDrawer.OnReady -= SetWaveHeightTexrture;
    }

    void SetWaveHeightTexrture(RenderTexture tex)
    {
        waterMaterial.SetTexture(waveInputTexturePropertyId, tex);

        Vector3 waveHitScale = waveInputDrawer.transform.localScale;
        Vector3 waterScale = transform.localScale;
        // The ratio of the wave area's local scale to this object's is halved: a wave x scale of
        // 10 over a water scale of 20 gives 0.5, then 0.25.
        Vector2 scaleRate = new Vector2(waveHitScale.x/ waterScale.x, waveHitScale.z/ waterScale.z);
        scaleRate /= 2;

        waterMaterial.SetVector(hitBoxScalePropertyId, scaleRate);
    }

    void InitPropertyId()
    {
        waveInputTexturePropertyId = Shader.PropertyToID("_WaveInputTexture");


        hitBoxScalePropertyId = Shader.PropertyToID("_HitBoxScale");
    }

}
