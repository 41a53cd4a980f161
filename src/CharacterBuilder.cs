using System;
using UnityEngine;

/// <summary>
/// Assembles a character form on its root: the body with its animator controller, then the head,
/// head accessory, shoes, the other accessory and the weapons, each placed on the body's bone named
/// by its attach point (the body root when the name is empty or not found).
/// </summary>
public class CharacterBuilder : MonoBehaviour
{
    public int CharaId { get; private set; }
    public GameObject Body { get; private set; }
    public Animator Animator { get; private set; }
    /// <summary>Input clip of the human posture system (null for the oni form).</summary>
    public AnimationClip PostureClip { get; private set; }

    /// <summary>Scale of a breast-worn accessory from the master value; 0 or less keeps the modelled size.</summary>
    public static Vector3 MakeHitoBreastScale(float scale) { return MakeBreastScale(scale); }
    public static Vector3 MakeOniBreastScale(float scale) { return MakeBreastScale(scale); }
    private static Vector3 MakeBreastScale(float scale) { return scale > 0.0f ? new Vector3(scale, scale, scale) : Vector3.one; }

    public void Build(int id, GameObject body, RuntimeAnimatorController animCtrl, GameObject head, GameObject headAcc, GameObject shoes,
        GameObject others, string othersAttach, GameObject weapon, string attach1, GameObject weapon2, string attach2,
        Vector3 breastScale, AnimationClip postureClip)
    {
        CharaId = id;
        PostureClip = postureClip;
        if (body == null) return;

        Body = Instantiate(body, transform);
        Body.name = body.name;
        Animator = Body.GetComponentInChildren<Animator>(true);
        if (Animator == null) Animator = Body.AddComponent<Animator>();
        Animator.runtimeAnimatorController = animCtrl;

        var headObj = Attach(head, "Head");
        if (headAcc != null)
        {
            Transform point = headObj != null ? FindBone(headObj.transform, "Head") : null;
            Attach(headAcc, point != null ? point : FindBone(Body.transform, "Head"));
        }
        Attach(shoes, "");
        var othersObj = Attach(others, othersAttach);
        if (othersObj != null && !string.IsNullOrEmpty(othersAttach)
            && (othersAttach.IndexOf("Breast", StringComparison.OrdinalIgnoreCase) >= 0 || othersAttach.IndexOf("Chest", StringComparison.OrdinalIgnoreCase) >= 0))
        {
            othersObj.transform.localScale = Vector3.Scale(othersObj.transform.localScale, breastScale);
        }
        Attach(weapon, attach1);
        Attach(weapon2, attach2);

        // Parts arrive after the animator has bound the body, so it binds again to see them.
        Animator.Rebind();
    }

    private GameObject Attach(GameObject part, string attachName)
    {
        if (part == null) return null;
        return Attach(part, string.IsNullOrEmpty(attachName) ? null : FindBone(Body.transform, attachName));
    }

    private GameObject Attach(GameObject part, Transform point)
    {
        if (part == null) return null;
        var obj = Instantiate(part, point != null ? point : Body.transform);
        obj.name = part.name;
        return obj;
    }

    private static Transform FindBone(Transform root, string name)
    {
        foreach (var t in root.GetComponentsInChildren<Transform>(true))
        {
            if (t.name == name) return t;
        }
        return null;
    }
}
