/*
 * Turns on a dissolve effect for the materials on this character's renderers and keeps them in
 * step with an assigned dissolve controller and a parameter material. LateUpdate watches for a
 * change in the enable flag or the controller. On a change, Apply first undoes the previous setup
 * through Clear, using the controller recorded last time. It then gathers the child renderer
 * materials, sets their keywords and prepends them to the controller's material array. Every
 * frame, UpdateMaterial copies cutout and edge settings from the parameter material into the
 * gathered materials, and the controller is told to push shader data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AmazingAssets.AdvancedDissolve;


public class CharacterAdvancedDissolveController : MonoBehaviour
{
    /// <summary>
    /// Requested on or off state; it is compared with m_EnablePrev each frame, so a change takes
    /// effect on the next LateUpdate.
    /// </summary>
    [SerializeField]
    private bool m_Enable = true;
    [SerializeField]
    private AdvancedDissolveController m_Controller;
    /// <summary>
    /// Source of the cutout and edge values copied each frame; when it is null, the gathered
    /// materials keep whatever values they already have.
    /// </summary>
    [SerializeField]
    private Material m_AdParam;


    /// <summary>
    /// The enable state and controller last applied; Clear works on m_ControllerPrev, so these must
    /// be updated only after Apply has run.
    /// </summary>
    private bool m_EnablePrev;
    private AdvancedDissolveController m_ControllerPrev;


    /// <summary>
    /// Materials this component has modified and prepended to the controller; Clear uses it to tell
    /// them apart from the controller's own materials.
    /// </summary>
    private List<Material> m_MatList = new List<Material>();


    /// <summary>
    /// Takes effect at the next LateUpdate, not immediately.
    /// </summary>
    public void SetEnable(bool enable)
    {
        m_Enable = enable;
    }

    /// <summary>
    /// Both values are only stored; the controller change is picked up by LateUpdate, and the
    /// material is read by every UpdateMaterial call.
    /// </summary>
    public void SetParameter(AdvancedDissolveController controller, Material mat)
    {
        m_Controller = controller;
        m_AdParam = mat;
    }

    /// <summary>
    /// Each material gets the dissolve keyword disabled unless the controller is a geometric cutout
    /// controller, in which case the keyword and that controller's cutout type are both enabled.
    /// </summary>
    private void SetDissolve(List<Material> matList, AdvancedDissolveController controller)
    {
        var cutoutGeoController = controller as AdvancedDissolveGeometricCutoutController;

        foreach (var mat in matList)
        {
            if (cutoutGeoController == null)
            {
                AdvancedDissolveKeywords.SetKeyword(mat, AdvancedDissolveKeywords.State.Enabled, false);
            }
            else
            {
                AdvancedDissolveKeywords.SetKeyword(mat, AdvancedDissolveKeywords.State.Enabled, true);
                AdvancedDissolveKeywords.SetKeyword(mat, cutoutGeoController.type, true);
            }
        }

        // マテリアル置き換え
        List<Material> tmpList = new List<Material>(matList);
        // The gathered materials come first in the new array, followed by the controller's
        // existing ones; for example, gathered [A, B] and existing [C] give [A, B, C].
        foreach (var mat in controller.materials) tmpList.Add(mat);
        controller.materials = tmpList.ToArray();
    }

    /// <summary>
    /// Only turns the keyword off; the other keywords and values set by UpdateMaterial stay on the
    /// material.
    /// </summary>
    private void ClearDissolve(List<Material> matList)
    {
        foreach (var mat in matList)
        {
            AdvancedDissolveKeywords.SetKeyword(mat, AdvancedDissolveKeywords.State.Enabled, false);
        }
    }

    /// <summary>
    /// Rebuilds the setup from scratch: with dissolve enabled and a controller assigned it clears,
    /// regathers and applies; otherwise it only clears.
    /// </summary>
    public void Apply()
    {
        if(m_Enable && m_Controller != null)
        {
            // Must run before gathering, since it removes the earlier materials from the previous
            // controller and empties m_MatList.
            Clear();

            if (m_Controller != null)
            {
                // A set, so a material shared by several renderers is added once.
                var matList = new HashSet<Material>();
                foreach (var mesh in GetComponentsInChildren<SkinnedMeshRenderer>())
                {
                    foreach (var _m in mesh.materials)
                    {
                        if (!matList.Contains(_m))
                        {
                            matList.Add(_m);
                        }
                    }
                }

                // Renderer also matches skinned mesh renderers, so materials gathered above are
                // met again here and skipped by the set.
                foreach (var mesh in GetComponentsInChildren<Renderer>())
                {
                    foreach (var _m in mesh.materials)
                    {
                        if (!matList.Contains(_m))
                        {
                            matList.Add(_m);
                        }
                    }
                }

                // Appended rather than replaced; this relies on Clear having emptied the list.
                foreach (var _m in matList)
                {
                    m_MatList.Add(_m);
                }

                SetDissolve(m_MatList, m_Controller);

                // LateUpdate also runs this right after Apply, but calling it here leaves the
                // materials configured when Apply is called on its own.
                UpdateMaterial();
            }
        }
        else
        {
            Clear();
        }
    }

    /// <summary>
    /// Does nothing until LateUpdate has recorded a controller, so the first Apply has nothing to
    /// undo.
    /// </summary>
    private void Clear()
    {
        if (m_ControllerPrev != null)
        {
            // 置き換えていたマテリアルを再構築
            List<Material> ignoreList = new List<Material>();
            List<Material> revertList = new List<Material>();

            // Each controller material is checked by reference against m_MatList: matches were
            // added by SetDissolve and are taken out, and everything else is kept in its original
            // order.
            foreach (var _m in m_ControllerPrev.materials)
            {
                if (m_MatList.Find((_v) => _v == _m) == null)
                {
                    revertList.Add(_m);
                }
                else
                {
                    ignoreList.Add(_m);
                }
            }

            // Example: a controller holding [A, B, C] with m_MatList [A, B] is left with [C], and
            // A and B get the dissolve keyword turned off.
            m_ControllerPrev.materials = revertList.ToArray();

            ClearDissolve(ignoreList);
            m_MatList.Clear();
        }
    }

    /// <summary>
    /// Runs every frame; property IDs and values are read again on each call, so edits to the
    /// parameter material show up on the next frame.
    /// </summary>
    private void UpdateMaterial()
    {
        if(m_AdParam == null)
        {
            return;
        }

        AdvancedDissolveKeywords.CutoutStandardSource _cutoutStandardSource;
        // The cutout source read here is enabled on each gathered material below, without turning
        // any other cutout source off.
        AdvancedDissolveKeywords.GetKeyword(m_AdParam, out _cutoutStandardSource);

        int _AdvancedDissolveCutoutStandardClip = Shader.PropertyToID(AdvancedDissolveProperties.Cutout.Standard.dissolveClip);

        int _AdvancedDissolveCutoutStandardMap1 = Shader.PropertyToID(AdvancedDissolveProperties.Cutout.Standard.resolution1Map);
        int _AdvancedDissolveCutoutStandardMap1Tiling = Shader.PropertyToID(AdvancedDissolveProperties.Cutout.Standard.resolution1Tiling);
        int _AdvancedDissolveCutoutStandardMap1Offset = Shader.PropertyToID(AdvancedDissolveProperties.Cutout.Standard.resolution1Offset);
        int _AdvancedDissolveCutoutStandardMap1Scroll = Shader.PropertyToID(AdvancedDissolveProperties.Cutout.Standard.resolution1Scroll);
        int _AdvancedDissolveCutoutStandardMap1Intensity = Shader.PropertyToID(AdvancedDissolveProperties.Cutout.Standard.resolution1MapIntensity);
        int _AdvancedDissolveCutoutStandardMap1Channel = Shader.PropertyToID(AdvancedDissolveProperties.Cutout.Standard.resolution1MapChannel);
        int _AdvancedDissolveCutoutStandardMap1Invert = Shader.PropertyToID(AdvancedDissolveProperties.Cutout.Standard.resolution1MapInvert);


        float value_AdvancedDissolveCutoutStandardClip = m_AdParam.GetFloat(_AdvancedDissolveCutoutStandardClip);
        Texture value_AdvancedDissolveCutoutStandardMap1 = m_AdParam.GetTexture(_AdvancedDissolveCutoutStandardMap1);
        Vector4 value_AdvancedDissolveCutoutStandardMap1Tiling = m_AdParam.GetVector(_AdvancedDissolveCutoutStandardMap1Tiling);
        Vector4 value_AdvancedDissolveCutoutStandardMap1Offset = m_AdParam.GetVector(_AdvancedDissolveCutoutStandardMap1Offset);
        Vector4 value_AdvancedDissolveCutoutStandardMap1Scroll = m_AdParam.GetVector(_AdvancedDissolveCutoutStandardMap1Scroll);
        float value_AdvancedDissolveCutoutStandardMap1Intensity = m_AdParam.GetFloat(_AdvancedDissolveCutoutStandardMap1Intensity);
        int value_AdvancedDissolveCutoutStandardMap1Channel = m_AdParam.GetInt(_AdvancedDissolveCutoutStandardMap1Channel);
        int value_AdvancedDissolveCutoutStandardMap1Invert = m_AdParam.GetInt(_AdvancedDissolveCutoutStandardMap1Invert);



        AdvancedDissolveKeywords.EdgeBaseSource advancedDissolveEdgeBaseSource;
        AdvancedDissolveKeywords.GetKeyword(m_AdParam, out advancedDissolveEdgeBaseSource);

        int _AdvancedDissolveEdgeBaseWidthGeometric = Shader.PropertyToID(AdvancedDissolveProperties.EdgeBase.Geometric.edgeWidth);
        int _AdvancedDissolveEdgeBaseShape = Shader.PropertyToID(AdvancedDissolveProperties.EdgeBase.Geometric.edgeShape);
        int _AdvancedDissolveEdgeBaseColor = Shader.PropertyToID(AdvancedDissolveProperties.EdgeBase.Geometric.edgeColor);
        int _AdvancedDissolveEdgeBaseColorIntensity = Shader.PropertyToID(AdvancedDissolveProperties.EdgeBase.Geometric.edgeColorIntensity);

        float value_AdvancedDissolveEdgeBaseWidthGeometric = m_AdParam.GetFloat(_AdvancedDissolveEdgeBaseWidthGeometric);
        float value_AdvancedDissolveEdgeBaseShape = m_AdParam.GetFloat(_AdvancedDissolveEdgeBaseShape);
        Color value_AdvancedDissolveEdgeBaseColor = m_AdParam.GetColor(_AdvancedDissolveEdgeBaseColor);
        // Only the first two components of the stored vector are kept.
        Vector2 value_AdvancedDissolveEdgeBaseColorIntensity = m_AdParam.GetVector(_AdvancedDissolveEdgeBaseColorIntensity);

        foreach (var _mat in m_MatList)
        {
            AdvancedDissolveKeywords.SetKeyword(_mat, _cutoutStandardSource, true);

            _mat.SetFloat(_AdvancedDissolveCutoutStandardClip, value_AdvancedDissolveCutoutStandardClip);
            _mat.SetTexture(_AdvancedDissolveCutoutStandardMap1, value_AdvancedDissolveCutoutStandardMap1);
            _mat.SetVector(_AdvancedDissolveCutoutStandardMap1Tiling, value_AdvancedDissolveCutoutStandardMap1Tiling);
            _mat.SetVector(_AdvancedDissolveCutoutStandardMap1Offset, value_AdvancedDissolveCutoutStandardMap1Offset);
            _mat.SetVector(_AdvancedDissolveCutoutStandardMap1Scroll, value_AdvancedDissolveCutoutStandardMap1Scroll);
            _mat.SetFloat(_AdvancedDissolveCutoutStandardMap1Intensity, value_AdvancedDissolveCutoutStandardMap1Intensity);
            _mat.SetInt(_AdvancedDissolveCutoutStandardMap1Channel, value_AdvancedDissolveCutoutStandardMap1Channel);
            _mat.SetInt(_AdvancedDissolveCutoutStandardMap1Invert, value_AdvancedDissolveCutoutStandardMap1Invert);

            // Every edge source keyword is turned off before the one read from the parameter
            // material is turned on, so an earlier choice does not stay enabled.
            foreach (AdvancedDissolveKeywords.EdgeBaseSource es in System.Enum.GetValues(typeof(AdvancedDissolveKeywords.EdgeBaseSource)))
            {
                AdvancedDissolveKeywords.SetKeyword(_mat, es, false);
            }
            AdvancedDissolveKeywords.SetKeyword(_mat, advancedDissolveEdgeBaseSource, true);

            _mat.SetFloat(_AdvancedDissolveEdgeBaseWidthGeometric, value_AdvancedDissolveEdgeBaseWidthGeometric);
            _mat.SetFloat(_AdvancedDissolveEdgeBaseShape, value_AdvancedDissolveEdgeBaseShape);
            _mat.SetColor(_AdvancedDissolveEdgeBaseColor, value_AdvancedDissolveEdgeBaseColor);
            _mat.SetVector(_AdvancedDissolveEdgeBaseColorIntensity, value_AdvancedDissolveEdgeBaseColorIntensity);
        }
    }

    void LateUpdate()
    {
        // True when m_Enable differs from m_EnablePrev or the controller has been swapped;
        // m_EnablePrev starts false, so a component enabled from the start applies on its first
        // frame.
        if ((m_Enable && !m_EnablePrev) || (!m_Enable && m_EnablePrev) || m_ControllerPrev != m_Controller)
        {
            Apply();
            // Recorded after Apply because the Clear inside it needs the previous controller to
            // undo.
            m_EnablePrev = m_Enable;
            m_ControllerPrev = m_Controller;
        }

        UpdateMaterial();

        if (m_Controller != null)
        {
            // Pushes the material data to the shader every frame, even when nothing changed.
            m_Controller.ForceUpdateShaderData();
        }
    }
}
