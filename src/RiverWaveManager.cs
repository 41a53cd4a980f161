/*
 * Runs a render-texture wave simulation. Paint stamps brush marks into inputTexture at a raycast
 * hit's UV. Each LateUpdate, the height-map material combines that input with the two previous
 * height frames into waveHeightTexture, the history shifts, and the input is cleared, so each
 * stroke feeds one step. Start creates the four textures and the material copies, then passes
 * waveHeightTexture to OnReady, so subscribers must attach before Start runs and Paint needs Start
 * to have finished.
 */
using UnityEngine;

public class RiverWaveManager : MonoBehaviour
{
    /// <summary>
    /// Shader property ids, filled by InitPropertyId at the beginning of Start.
    /// </summary>
    private int BlushScalePropertyId;
    private int PaintUVPropertyId;
    private int inputTexturePropertyId;
    private int previewTexturePropertyId;
    private int previewTexture2PropertyId;
    private int nextTexturePropertyId;


    /// <summary>
    /// Width and height in pixels of all four square render textures.
    /// </summary>
    [SerializeField]
    int textureResolutionSize = 1024;

    [SerializeField]
    Material HeightMapMaterial;
    [SerializeField]
    Material paintMaterial;
    [SerializeField]
    Material paintClearMaterial;

    /// <summary>
    /// The current height result, which WaterWave's material receives through OnReady.
    /// </summary>
    RenderTexture waveHeightTexture;

    // ここにいろいろ描く、
    RenderTexture inputTexture;

    /// <summary>
    /// Heights from the previous step (preTexture) and from the step before it (preTexture2), read
    /// by the wave material.
    /// </summary>
    RenderTexture preTexture;
    RenderTexture preTexture2;

    /// <summary>
    /// Per-instance copies made in Start, so setting properties here leaves the shared material
    /// assets unchanged.
    /// </summary>
    Material copyPaintMaterial;

    Material copyClearMaterial;

    Material copyCalcWaveMaterial;

    public RenderTexture WaveHeightTexture
    {
        get { return waveHeightTexture; }
    }

    /// <summary>
    /// Invoked once from Start with waveHeightTexture; WaterWave subscribes in its Awake.
    /// </summary>
    public System.Action<RenderTexture> OnReady
    {
        get; set;  // Action<RenderTexture>
    }

    void Awake()
    {

    }

    private void OnDestroy()
    {
        // 戻しておく
        copyPaintMaterial.SetFloat(BlushScalePropertyId, 0.01f);
        copyPaintMaterial.SetVector(PaintUVPropertyId, Vector2.zero);

        // マテリアル掃除
        Destroy(waveHeightTexture);
        // The textures created in Start are destroyed together with this component.
        Destroy(inputTexture);
        Destroy(preTexture);
        Destroy(preTexture2);
        waveHeightTexture = null;
        inputTexture = null;
        preTexture = null;
        preTexture2 = null;

        if( copyPaintMaterial != null )
        {
            Destroy(copyPaintMaterial);
        }
        if( copyClearMaterial != null )
        {
            Destroy(copyClearMaterial);
        }
        if(copyCalcWaveMaterial != null )
        {
            Destroy(copyCalcWaveMaterial);
        }
    }

    void Start()
    {
        InitPropertyId();

        waveHeightTexture = new RenderTexture(textureResolutionSize, textureResolutionSize, 0);
        inputTexture = new RenderTexture(textureResolutionSize, textureResolutionSize, 0);
        preTexture = new RenderTexture(textureResolutionSize, textureResolutionSize, 0);
        preTexture2 = new RenderTexture(textureResolutionSize, textureResolutionSize, 0);

        waveHeightTexture.Create();
        inputTexture.Create();
        preTexture.Create();
        preTexture2.Create();

        copyPaintMaterial = new Material(paintMaterial);
        copyClearMaterial = new Material(paintClearMaterial);
        copyCalcWaveMaterial = new Material(HeightMapMaterial);

        OnReady?.Invoke(waveHeightTexture);
    }


    void LateUpdate()
    {
        // The order matters. Heights are computed from the old history first. Then preTexture2
        // takes preTexture and preTexture takes the new heights. The input is cleared last. Doing
        // the copies in the other order would overwrite the older frame before it is saved.
        renewWaveHeightTexture();
        copyTexture(preTexture2, preTexture);
        copyTexture(preTexture, waveHeightTexture);

        ClearPaint();
    }

    public void renewWaveHeightTexture()
    {
        RenderTexture tmp = RenderTexture.GetTemporary(inputTexture.width, inputTexture.height);

        copyCalcWaveMaterial.SetTexture(inputTexturePropertyId, inputTexture);
        copyCalcWaveMaterial.SetTexture(previewTexturePropertyId, preTexture);
        copyCalcWaveMaterial.SetTexture(previewTexture2PropertyId, preTexture2);

        // The black texture is only the Blit source; the material reads its three inputs from the
        // properties set just above.
        Graphics.Blit(Texture2D.blackTexture, tmp, copyCalcWaveMaterial);
        Graphics.Blit(tmp, waveHeightTexture);
        RenderTexture.ReleaseTemporary(tmp);
    }

    /// <summary>
    /// The argument order is destination first, the reverse of Graphics.Blit.
    /// </summary>
    public void copyTexture(RenderTexture dest, RenderTexture source)
    {
        Graphics.Blit(source, dest);
    }

    public void Paint(RaycastHit hitInfo, Vector2 blushScale)
    {
        // Only hits on this object's own collider are painted. RaycastHit.textureCoord is only
        // filled for mesh colliders.
        if (hitInfo.collider != null && hitInfo.collider.gameObject == gameObject)
        {
            Vector2 paintUV = hitInfo.textureCoord;
            RenderTexture tmp = RenderTexture.GetTemporary(inputTexture.width, inputTexture.height);
            copyPaintMaterial.SetVector(BlushScalePropertyId, blushScale);
            copyPaintMaterial.SetVector(PaintUVPropertyId, paintUV);
            // The stroke is rendered into a temporary texture because the material reads
            // inputTexture while the result has to end up back in it.
            Graphics.Blit(inputTexture, tmp, copyPaintMaterial);
            Graphics.Blit(tmp, inputTexture);

            RenderTexture.ReleaseTemporary(tmp);
        }
    }


    public void ClearPaint()
    {
        RenderTexture tmp = RenderTexture.GetTemporary(inputTexture.width, inputTexture.height);
        // The clear material renders a fresh input into a temporary texture, which then replaces
        // inputTexture.
        Graphics.Blit(Texture2D.blackTexture, tmp, copyClearMaterial);
        Graphics.Blit(tmp, inputTexture);
        RenderTexture.ReleaseTemporary(tmp);
    }






    void InitPropertyId()
    {
        BlushScalePropertyId = Shader.PropertyToID("_BlushScale");
        PaintUVPropertyId = Shader.PropertyToID("_PaintUV");
 
        inputTexturePropertyId = Shader.PropertyToID("_InputTexture");
        previewTexturePropertyId = Shader.PropertyToID("_PreviewTexture1");
        previewTexture2PropertyId = Shader.PropertyToID("_PreviewTexture2");
        nextTexturePropertyId = Shader.PropertyToID("_NextTexture");

    }
}
