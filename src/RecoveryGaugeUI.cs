/*
 * Hides every direct child at start and toggles them on demand, leaving this object active so the
 * component keeps running; SetProgress writes the fill fraction straight to the image.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>回復ゲージUIを管理する</summary>
public class RecoveryGaugeUI : MonoBehaviour
{
    [SerializeField]
    private Image m_RecoveryProgressGauge;

    private void Start()
    {
        SetEnable(false);
    }

    public void SetEnable(bool enable)
    {
        int childCount = transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(enable);
        }
    }

    public void SetProgress(float progress)
    {
        m_RecoveryProgressGauge.fillAmount = progress;
    }
}
