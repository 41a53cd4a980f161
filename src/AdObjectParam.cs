/*
 * At start, gives a parent character dissolve controller, if one is found, this object's dissolve
 * controller and a new copy of the assigned material.
 */
using AmazingAssets.AdvancedDissolve;
using UnityEngine;

public class AdObjectParam : MonoBehaviour
{
    [SerializeField]
    private Material m_Material;

    void Start()
    {
        var ctrl = GetComponentInParent<CharacterAdvancedDissolveController>();
        if (ctrl != null)
        {
            ctrl.SetParameter(GetComponent<AdvancedDissolveController>(), GameObject.Instantiate(m_Material));
        }
    }
}
