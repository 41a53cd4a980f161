/*
 * Yes/No prompt that takes stick-and-decide input through UJKIO as well as clicks on two UI
 * buttons. StartSelect shows both choices with the neutral cursor, enables the buttons and starts
 * CoSelect, returning a CallbackReceiver whose Callback the coroutine invokes with the Result.
 * CoSelect polls input each frame while m_Status is Selecting; the button handlers and Abort end
 * that loop from outside by changing m_Status and m_Cursor. Afterwards the result is delivered
 * either at once or after the out animations, and the prompt is hidden, its cursors cleared and
 * the button lamp switched off.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// UJKIO, UJKAudio(SE)
// AnimatorUtil Animatorを使ってアニメーション
// CallbackUtil

public class YesNoSelect : MonoBehaviour
{
    public enum CallbackTiming
    {
        /// <summary>
        /// CoSelect invokes the callback straight after the choice and plays no out animations.
        /// </summary>
        SelectSoon,  // 選択した直後
        /// <summary>
        /// CoSelect plays the out animations first, then invokes the callback.
        /// </summary>
        SelectAfter  // 演出後
    }


    [Flags]
    public enum Mode
    {
        NoToYesSfx = 1 << 0,  // Noを選択したときSEYesを鳴らす

        /// <summary>
        /// Starts with neither choice under the cursor (StartSelect always does so).
        /// </summary>
        NoCursorPosition = 1 << 1,
    }

    public enum Result
    {
        /// <summary>
        /// No choice yet; m_Cursor holds this until a side is picked.
        /// </summary>
        Invalid,
        Yes,
        No,
        /// <summary>
        /// Reported when Abort ends the selection before any decision.
        /// </summary>
        Abort,
    }


    [SerializeField] GameObject m_ObjYes;
    [SerializeField] GameObject m_ObjNo;
    [SerializeField] GameObject m_ObjCursorYes;
    [SerializeField] GameObject m_ObjCursorNo;
    [SerializeField] GameObject m_ObjCursorNeutral;
    [SerializeField] Animator m_AnimatorYes;
    [SerializeField] Animator m_AnimatorNo;
    [SerializeField] Animator m_AnimatorYesShadow;
    [SerializeField] Animator m_AnimatorNoShadow;
    [SerializeField] Animator m_AnimatorCursorYes;
    [SerializeField] Animator m_AnimatorCursorNo;
    [SerializeField] Animator m_AnimatorCursorNeutral;
    [SerializeField] Button m_BtnYes;
    [SerializeField] Button m_BtnNo;

    /// <summary>
    /// Reset to SelectAfter at the end of every selection.
    /// </summary>
    CallbackTiming m_CallbackTiming = CallbackTiming.SelectAfter;

    /// <summary>
    /// Flags from StartSelect; only NoToYesSfx is read, in OnCllickNo.
    /// </summary>
    Mode m_Mode;

    /// <summary>
    /// Hide, the first member, is the value before the first StartSelect; Decide or Abort ends
    /// CoSelect's loop.
    /// </summary>
    Status m_Status;  // 状態

    Coroutine m_Coroutine;

    /// <summary>
    /// Side under the cursor, written by stick input and by the button handlers; CoSelect reports
    /// it after a decision.
    /// </summary>
    Result m_Cursor;  // 暫定選択中の結果


    private void Awake()
    {
        m_ObjYes.SetActive(false);
        m_ObjNo.SetActive(false);

        // Also switches the button lamp off, since SetCursor drives it.
        SetCursor(false, false, false);

        m_BtnYes.onClick.AddListener(OnCllickYes);
        m_BtnNo.onClick.AddListener(OnCllickNo);
    }

    private void OnDestroy()
    {
        m_BtnYes.onClick.RemoveListener(OnCllickYes);
        m_BtnNo.onClick.RemoveListener(OnCllickNo);
    }


    /// <summary>
    /// 選択開始
    /// </summary>
    public CallbackReceiver<Result> StartSelect(CallbackTiming timing = CallbackTiming.SelectAfter, Mode mode = 0)
    {
        if (m_Coroutine != null)
        {
            Debug.LogError("already running");
        }

        m_CallbackTiming = timing;
        m_Mode = mode;
        // With the cursor cleared, a decide press is ignored until the stick picks a side.
        m_Cursor = Result.Invalid;

        m_Status = Status.Selecting;  // 選択中にする

        m_ObjYes.SetActive(true);
        m_ObjNo.SetActive(true);

        SetCursorNeutral();

        m_BtnYes.interactable = true;
        m_BtnNo.interactable = true;

        CallbackReceiver<Result> received = new CallbackReceiver<Result>();

        // CoSelect gets the receiver's Callback, so the Result reaches the caller through the
        // returned object.
        m_Coroutine = StartCoroutine(CoSelect(received.Callback));

        return received;
    }

    /// <summary>
    /// 中断
    /// </summary>
    public void Abort()
    {
        if (m_Status == Status.Selecting)
        {
            // Only a running selection can be aborted; after Decide this is ignored. CoSelect sees
            // the change on its next frame.
            m_Status = Status.Abort;
        }
    }

    /// <summary>
    /// 選択中
    /// </summary>
    IEnumerator CoSelect(Action<Result> callback)
    {
        Result res = Result.Invalid;

        while (m_Status == Status.Selecting)
        {
            // StickClickPX selects No and StickClickMX selects Yes; the cursor sound plays only
            // when the side actually changes.
            if (UJKIO.IsTrigger(BooleanInputType.StickClickPX))
            {
                SetCursorNo();

                if (m_Cursor != Result.No) UJKAudio.PlaySfx("SFX_SYS_CURSOR1");

                m_Cursor = Result.No;
            }
            else if (UJKIO.IsTrigger(BooleanInputType.StickClickMX))
            {
                SetCursorYes();

                if (m_Cursor != Result.Yes) UJKAudio.PlaySfx("SFX_SYS_CURSOR1");

                m_Cursor = Result.Yes;
            }
            else if (UJKIO.IsDecideTrigger())
            {
                // 決定ボタンが押されていて、カーソルが外れていない場合だけ確定する
                if (m_Cursor != Result.Invalid)
                {
                    UJKAudio.PlaySfx("SFX_SYS_INPUT1");

                    res = m_Cursor;

                    m_Status = Status.Decide;

                    // 入力を止める
                    m_BtnYes.interactable = false;
                    m_BtnNo.interactable = false;
                }
            }

            yield return null;
        }

        // res is still Invalid here unless decide input ended the loop, so an abort becomes
        // Result.Abort. For Decide, m_Cursor is read because a button click sets it without
        // touching res.
        if (m_Status == Status.Abort && res == Result.Invalid)
        {
            // 中断処理された場合だけinvalidを通知する
            res = Result.Abort;
        }
        else if (m_Status == Status.Decide)
        {
            res = m_Cursor;
        }

        if (m_CallbackTiming == CallbackTiming.SelectSoon)
        {
            // 選択直後
            CallbackUtil.InvokeSafety(callback, res);
        }
        else if (m_CallbackTiming == CallbackTiming.SelectAfter)
        {
            // 演出後

            switch (res)
            {
                // The No side's "out" is triggered and awaited through AnimatorUtil first, then
                // Yes and its cursor leave together and the Yes animator is awaited.
                case Result.Yes:

                    if (m_AnimatorNoShadow != null)
                    {
                        m_AnimatorNoShadow.SetTrigger("out");
                    }

                    yield return AnimatorUtil.CoTriggerAndWaitForAnimation(m_AnimatorNo, "out");

                    if (m_AnimatorYesShadow != null)
                    {
                        m_AnimatorYesShadow.SetTrigger("out");
                    }

                    m_AnimatorYes.SetTrigger("out");
                    m_AnimatorCursorYes.SetTrigger("out");

                    yield return AnimatorUtil.CoWaitForAnimation(m_AnimatorYes);

                    break;

                // Mirror of the Yes case with the sides swapped.
                case Result.No:

                    if (m_AnimatorYesShadow != null)
                    {
                        m_AnimatorYesShadow.SetTrigger("out");
                    }

                    yield return AnimatorUtil.CoTriggerAndWaitForAnimation(m_AnimatorYes, "out");

                    if (m_AnimatorNoShadow != null)
                    {
                        m_AnimatorNoShadow.SetTrigger("out");
                    }

                    m_AnimatorNo.SetTrigger("out");
                    m_AnimatorCursorNo.SetTrigger("out");

                    yield return AnimatorUtil.CoWaitForAnimation(m_AnimatorNo);

                    break;

                // Both sides leave together, the cursor last shown (neutral if none was picked) is
                // sent out, and only the No animator is awaited.
                case Result.Abort:

                    m_AnimatorYes.SetTrigger("out");
                    m_AnimatorNo.SetTrigger("out");

                    if (m_AnimatorYesShadow != null)
                    {
                        m_AnimatorYesShadow.SetTrigger("out");
                    }

                    if (m_AnimatorNoShadow != null)
                    {
                        m_AnimatorNoShadow.SetTrigger("out");
                    }

                    // 決定ボタンが押されていた場合

                    if (m_Cursor == Result.Invalid)
                    {
                        m_AnimatorCursorNeutral.SetTrigger("out");
                    }
                    else if (m_Cursor == Result.Yes)
                    {
                        m_AnimatorCursorYes.SetTrigger("out");
                    }
                    else
                    {
                        m_AnimatorCursorNo.SetTrigger("out");
                    }

                    yield return AnimatorUtil.CoWaitForAnimation(m_AnimatorNo);

                    break;
            }

            CallbackUtil.InvokeSafety(callback, res);
        }

        // Cleanup runs for both timings, after the callback has been invoked.
        m_CallbackTiming = CallbackTiming.SelectAfter;
        m_Coroutine = null;

        m_ObjYes.SetActive(false);
        m_ObjNo.SetActive(false);

        SetCursor(false, false, false);

        UJKIO.SetBoolean(BooleanOutputType.SpecialButtonLamp, false);
    }

    void SetCursorYes()
    {
        SetCursor(true, false, false);
    }

    void SetCursorNo()
    {
        SetCursor(false, true, false);
    }

    void SetCursorNeutral()
    {
        SetCursor(false, false, true);
    }

    void SetCursor(bool yes, bool no, bool neutral)
    {
        m_ObjCursorYes.SetActive(yes);
        m_ObjCursorNo.SetActive(no);
        m_ObjCursorNeutral.SetActive(neutral);

        // The lamp is lit while Yes or No is under the cursor and off for neutral or none.
        UJKIO.SetBoolean(BooleanOutputType.SpecialButtonLamp, yes || no);
    }

    bool IsCursorNeutral()
    {
        // True while the neutral cursor is active, that is, no side has been picked by the stick
        // since StartSelect.
        return m_ObjCursorNeutral.activeSelf;
    }

    void OnCllickYes()
    {
        // Both buttons are disabled at once so a second click cannot change the decision.
        m_BtnYes.interactable = false;
        m_BtnNo.interactable = false;

        // While the neutral cursor still shows, the cursor graphics stay as they are and only
        // m_Cursor changes.
        if (!IsCursorNeutral())
        {
            SetCursorYes();
        }

        m_Cursor = Result.Yes;  // カーソルをOKにずらす

        // CoSelect's loop ends on its next frame with m_Cursor as the result.
        m_Status = Status.Decide;

        UJKIO.SetBoolean(BooleanOutputType.SpecialButtonLamp, false);

        UJKAudio.PlaySfx("SFX_SYS_INPUT1");
    }

    void OnCllickNo()
    {
        m_BtnYes.interactable = false;
        m_BtnNo.interactable = false;

        if (!IsCursorNeutral())
        {
            SetCursorNo();
        }

        m_Cursor = Result.No;  // カーソルをNGにずらす

        m_Status = Status.Decide;

        UJKIO.SetBoolean(BooleanOutputType.SpecialButtonLamp, false);

        // With NoToYesSfx a click on No plays the same confirm sound as Yes, otherwise the cancel
        // sound; stick-and-decide input always plays the confirm sound.
        if (m_Mode.HasFlag(Mode.NoToYesSfx))
        {
            UJKAudio.PlaySfx("SFX_SYS_INPUT1");
        }
        else
        {
            UJKAudio.PlaySfx("SFX_SYS_CANCEL1");
        }
    }


    enum Status
    {
        /// <summary>
        /// Never assigned in this class; it is only the default value.
        /// </summary>
        Hide,          // 非アクティブ
        Selecting,     // 選択中
        Decide,        // 決定
        Abort          // アボート
    }
}
