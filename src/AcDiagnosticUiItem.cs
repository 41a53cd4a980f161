/*
 * Draws one diagnostic row: a title and a coloured status text. AcFrameDiagnostic calls
 * SetProgress every frame, and that method redraws only when the status or the formatted
 * percentage changed. Update redraws every frame anyway so the dots animation keeps moving. Each
 * final status maps to a fixed word and colour; a negative progress in the Progress status shows
 * three cycling dots instead of a percentage.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Diagnosticの項目表示クラス
/// </summary>
public class AcDiagnosticUiItem : MonoBehaviour
{
    [SerializeField] Text m_TextTitle;
    [SerializeField] Text m_Progress;

    private AcDiagnosticStatus m_Status;
    private string m_ProgressText = "";
    private float m_ProgressRate = -1;

    /// <summary>
    /// Counts redraws made while in Progress. It drives the dot animation and is never reset.
    /// </summary>
    private int timer;

    /// <summary>
    /// 表示用進捗文字列
    /// </summary>
    private string progressString(float progress)
    {
        // Negative means no figure, so an empty string is returned and the animated dots are
        // shown. For example, 0.256 becomes 25.6 after the scaling and the one-decimal format
        // below.
        if (progress < 0) return "";
        if (progress == 1) return "100.00f";

        progress *= 100.0f;
        return progress.ToString("F1");
    }

    public void SetTitle(string title)
    {
        this.m_TextTitle.text = title;
    }

    public void SetProgress(AcDiagnosticStatus status, float progress)
    {
        string p = progressString(progress);
        if (this.m_Status != status || this.m_ProgressText.CompareTo(p) != 0)
        {
            this.m_Status = status;
            this.m_ProgressText = p;
            UpdateText();
        }

        this.m_ProgressRate = progress;
    }

    void Update()
    {
        UpdateText();
    }

    private void UpdateText()
    {
        switch (this.m_Status)
        {
            case AcDiagnosticStatus.Wait:
                this.m_Progress.text = "WAIT";
                this.m_Progress.color = Color.gray;
                return;

            case AcDiagnosticStatus.Progress:
                // The timer advances on every UpdateText call in Progress, including the extra
                // call made from SetProgress when the value changes.
                timer++;

                // 表示文字列の指定がなければ、アニメーションによる進捗表示とする
                if (string.IsNullOrEmpty(this.m_ProgressText))
                {
                    this.m_Progress.text = time2progress(timer);
                }
                else
                {
                    // A percentage such as "25.6" is shown as "25.6%".
                    this.m_Progress.text = this.m_ProgressText + "%";
                }
                this.m_Progress.color = Color.white;
                return;

            case AcDiagnosticStatus.Skip:
                this.m_Progress.text = "SKIP";
                this.m_Progress.color = Color.yellow;
                return;

            case AcDiagnosticStatus.Ng:
                this.m_Progress.text = "NG";
                this.m_Progress.color = Color.red;
                return;

            case AcDiagnosticStatus.Ok:
                this.m_Progress.text = "OK";
                this.m_Progress.color = Color.green;
                return;

            case AcDiagnosticStatus.Ea3Confirm:
                // Ea3Confirm leaves the text and colour exactly as they were last drawn.
                return;
        }
    }
    
    private string time2progress(int timer)
    {
        const int interval = 20;
        // Each dot state lasts 20 redraws, so a full cycle takes 80. For example, timer 45 gives
        // 45/20 = 2, which shows "..". All strings are three characters wide so the text width
        // stays constant.
        switch ((timer / interval) % 4)
        {
            case 0:
                return "   ";
            case 1:
                return ".  ";
            case 2:
                return ".. ";
            case 3:
                return "...";
        }
        return "   ";
    }
}
