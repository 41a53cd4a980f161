/// <summary>
/// Ties a loaded asset operator to a GameObject: SetComponent attaches this component holding the
/// operator, and OnDestroy releases it once and clears the field so it cannot be released twice.
/// </summary>
public class BillingAssetController : UnityEngine.MonoBehaviour
{
    private ContentsAssetLoadOperator<UnityEngine.GameObject> m_Aop;

    /// <summary>生成時に呼ぶ</summary>
    public static BillingAssetController SetComponent(UnityEngine.GameObject obj, ContentsAssetLoadOperator<UnityEngine.GameObject> aop)
    {
        var controller = obj.AddComponent<BillingAssetController>();
        controller.m_Aop = aop;
        return controller;
    }


    public void OnDestroy()
    {
        if (this.m_Aop != null)
        {
            this.m_Aop.Release();
            this.m_Aop = null;
        }
    }
}
