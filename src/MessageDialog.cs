/*
 * Shows a timed message window loaded from a UI asset. CreateDialog returns a DialogOperator at
 * once and sets its Dialog when the asset load completes. The new instance gets its time limit,
 * text and alignment, then a coroutine plays the "in" animation and lends this window's
 * TimerSystem to the given TimerObject. It waits until the timer ends or decide/cancel is pressed,
 * restores the old TimerSystem, plays "out" and invokes the result callback with true. The load
 * handle is released when the window is destroyed.
 */
using System.Collections;
using ChaseGame.Timer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MessageDialog : MonoBehaviour
{
    [SerializeField]
    Animator m_mainAnimator;

    // テキストのTMP
    [SerializeField]
    TextMeshProUGUI m_messageTMP;

    float m_maxTime;
    string m_message;
    TextAlignmentOptions m_align;
    TimerSystem m_Timer;

    IAssetRelease ReleaseOp;

    static public DialogOperator CreateDialog(Transform parent, TimerObject to, float maxTime, string message, TextAlignmentOptions align = TextAlignmentOptions.Center)
    {
        var dialogOp = new DialogOperator();

        // メッセージウィンドウを生成
        var loadOp = ContentsAssetLoader.LoadUIAsset<GameObject>("Common", "Prefabs/message_window.prefab");
        // Dialog stays unset until the load finishes; if no resource was loaded, Dialog becomes
        // null and the callback is never invoked.
        loadOp.callback.completed += (_aop) =>
        {
            MessageDialog messageDialog = null;
            if (loadOp.resource != null)
            {
                var messageDialogGo = Instantiate(loadOp.resource, parent);
                messageDialog = messageDialogGo.GetComponent<MessageDialog>();
                messageDialog.transform.SetParent(parent, false);
                messageDialog.m_maxTime = maxTime;
                messageDialog.m_message = message;
                messageDialog.m_align = align;

                // コールバクを渡して表示開始
                messageDialog.Display(to, dialogOp.m_CallbackOpResult.Callback);
                // Kept only after a successful load, so OnDestroy can release the loaded asset.
                messageDialog.ReleaseOp = loadOp;
            }
            dialogOp.Dialog = messageDialog;
        };

        return dialogOp;
    }

    void Awake()
    {
        // Each window owns its own TimerSystem, which CoDisplay lends to the caller's TimerObject.
        m_Timer = gameObject.AddComponent<TimerSystem>();
    }

    void Display(TimerObject to, System.Action<bool> resultCallback)
    {
        StartCoroutine(CoDisplay(to, resultCallback));
    }

    IEnumerator CoDisplay(TimerObject to, System.Action<bool> resultCallback)
    {
        // 表示する文字列を設定
        m_messageTMP.text = m_message;
        m_messageTMP.alignment = m_align;

        // ウィンドウの表示アニメーション開始
        yield return AnimatorUtil.CoTriggerAndWaitForAnimation(m_mainAnimator, "in");

        // 元のTimerSystemを保存して一時的にこのウィンドウが管理するTimerSystemに切り替える
        var oldTimerSystem = to.GetTimerSystem();
        // The caller's TimerObject runs on this window's timer while it is shown; the saved system
        // is put back after the loop.
        to.SetTimerSystem(m_Timer);

        m_Timer.StartTimer(m_maxTime);
        while (m_Timer.IsFinish == false)
        {
            // 決定かキャンセルが押されたら終了
            if (UJKIO.IsDecideTrigger() || UJKIO.IsCancelTrigger())
            {
                // Timer expiry and either button take the same path, so the callback receives true
                // in every case.
                break;
            }
            yield return null;
        }

        // 操作タイマー停止して
        m_Timer.PauseTimer();

        // 保存しておいたTimerSystemを復元
        to.SetTimerSystem(oldTimerSystem);

        // 音を鳴らす
        UJKAudio.PlaySfx("SFX_SYS_INPUT1");

        // ウィンドウの表示を消すアニメーションしてから消す
        yield return AnimatorUtil.CoTriggerAndWaitForAnimation(m_mainAnimator, "out");

        // コールバック呼んで終了
        CallbackUtil.InvokeSafety(resultCallback, true);
    }

    void OnDestroy()
    {
        ReleaseOp.Release();
        ReleaseOp = null;
    }
}
