/*
 * Runs one PIN check dialog as a coroutine. It waits in CoWaitInit for a number pad, starts the
 * limit timer, then repeats input followed by the check step chosen by authType. The repeats stop
 * on success, when attempts reach m_redoMax, or when a check no longer sets isPasswordIncollect.
 * The card step sends the input in an XRPC request whose callback writes StatusCode, ErrorCode,
 * isPasswordIncollect and m_tmpStatus, which the coroutine polls; the AUTH_PASELI step checks
 * synchronously. DialogStatus leaves PROCESSING only after the out animations end, and Destroy
 * acts only after that.
 */
using System.Collections;
using ChaseGame.Entry.NumberPad;
using ChaseGame.Timer;
using CYNEBEX;
using TMPro;
using UnityEngine;

namespace ChaseGame.Auth
{
    public class AuthDialog : MonoBehaviour
    {
        /// <summary>
        /// Published result. DialogStatus stays PROCESSING until CoOutStep has finished, so callers
        /// poll it to learn when the dialog is done.
        /// </summary>
        public enum Status
        {
            PROCESSING = 0, // 認証処理中
            COMPLETE = 1,   // 認証成功
            ERROR_AUTH = -1 // 認証エラー
        }

        /// <summary>
        /// Seconds handed to TimerSystem.StartTimer. SetLimitTimer can overwrite it with a value
        /// outside the inspector range.
        /// </summary>
        [SerializeField, Range(0, 100)] private float m_limitTime = 40;   // 制限時間
        [SerializeField] private TextMeshProUGUI m_infoText = default;    // 案内テキスト
        [SerializeField] private Animator m_titleAnimator = default;      // タイトルアニメーター
        [SerializeField] private Animator m_dialogAnimator = default;     // ダイアログアニメーター

        public Status DialogStatus { get; private set; } = Status.PROCESSING;
        public int ErrorCode { get; private set; } = 0;
        /// <summary>
        /// status_code of the last card request. Value 116 is the only one that marks a wrong
        /// password and so allows another attempt.
        /// </summary>
        public int StatusCode { get; private set; } = 0;

        /// <summary>
        /// Written by each check step and read by the CoStepFlow loop condition. While it is false,
        /// any failure ends the dialog after the current attempt.
        /// </summary>
        private bool isPasswordIncollect = false;

        /// <summary>
        /// Working result written by the check steps and the request callback. It is copied to
        /// DialogStatus only in CoOutStep, so outside code sees the outcome after the out
        /// animation.
        /// </summary>
        Status m_tmpStatus = Status.PROCESSING;


        private AuthDialogCreator.DialogAuthType authType = AuthDialogCreator.DialogAuthType.NON_SET;


        //---------------------------------------------------------------------

        const string c_inputWaitText    = "<color=#F9FF00>暗証番号</color>を入力してください";
        const string c_connectionWaitText = "しばらくお待ちください";
        const string c_completeText = "<color=#F9FF00>確認</color>しました";
        const string c_errorOneMoreText = "<color=#F9FF00>暗証番号</color>が<color=#EE4696>違い</color>ます！　<color=#EE4696>もう一度入力</color>してください";
        const string c_errorNoMoreText = "<color=#F9FF00>暗証番号</color>の認証に<color=#EE4696>失敗</color>しました";
        const string c_errorConnectionText = "ただいま回線が<color=#EE4696>混雑</color>しています　再度お試しください";
        const float c_resultDisplayTime = 2;
        const float c_waitDisplayTime = 2;
        //---------------------------------------------------------------------
        static int m_redoMax = 3;

        [SerializeField] Entry.NumberPad.NumberPad m_numberPad;
        int m_count = 0;
        bool m_isDestroy = false;
        Coroutine m_dialogFlow = null;
        TimerSystem m_timer;

        public static void SetRedoMax(int count)
        {
            m_redoMax = count;
        }

        public void SetNumberPadScript(Entry.NumberPad.NumberPad numberPad)
        {
            m_numberPad = numberPad;
        }

        public void SetTimerSystem(TimerSystem timer)
        {
            m_timer = timer;
        }

        public string CardPass { get; protected set; }

        /// <summary>
        /// Ignored while DialogStatus is PROCESSING, so callers must wait for the flow to end. It
        /// also destroys the number pad, if one was given.
        /// </summary>
        public void Destroy()
        {
            if (DialogStatus != Status.PROCESSING)
            {
                if(m_numberPad != null)
                {
                    m_numberPad.Destroy();
                }
                Object.Destroy(gameObject);
            }
        }

        /// <summary>
        /// Restarts the timer at once when a timer is set. Otherwise the value is only stored, and
        /// CoStepFlow uses it when it starts.
        /// </summary>
        public void SetLimitTimer(float target)
        {
            m_limitTime = target;
            if (m_timer != null)
            {
                m_timer.StartTimer(m_limitTime);
            }
        }

        void Start()
        {
            DialogStatus = Status.PROCESSING;
            ErrorCode = 0;
            isPasswordIncollect = false;
            m_count = 0;
            m_infoText.text = c_inputWaitText;

            m_dialogFlow = StartCoroutine(CoStepFlow());
        }

        /// <summary>
        /// Example with m_redoMax 3 and a wrong card PIN each time: after attempt 1 m_count is 1,
        /// the flag is true and the status is ERROR_AUTH, so the loop repeats. After attempt 3,
        /// m_count reaches 3 and the loop stops.
        /// </summary>
        IEnumerator CoStepFlow()
        {
            yield return CoWaitInit();
            m_timer.StartTimer(m_limitTime);

            do
            {
                m_count++;
                yield return CoInputStep();
                // The timer is paused between input and the check, so the server wait and the
                // result messages do not use up input time.
                if(m_timer != null)
                {
                    m_timer.PauseTimer();
                }

                // After a timeout no check runs and m_tmpStatus keeps its earlier value. CoOutStep
                // turns a remaining PROCESSING into ERROR_AUTH.
                if (!m_timer.IsFinish)
                {
                    switch (authType)
                    {
                        case AuthDialogCreator.DialogAuthType.AUTH_PASELI:
                            yield return CoPaseliChackStep();
                            break;

                        case AuthDialogCreator.DialogAuthType.AUTH_CARD:
                            yield return CoCardChackStep();
                            break;
                    }
                }
            } while (m_count < m_redoMax && isPasswordIncollect && m_tmpStatus != Status.COMPLETE);
            yield return CoOutStep();
        }

        /// <summary>
        /// Waits only while the pad is missing and a type has been set. With authType still NON_SET
        /// it returns at once.
        /// </summary>
        IEnumerator CoWaitInit()
        {
            while(m_numberPad == null && authType != AuthDialogCreator.DialogAuthType.NON_SET)
            {
                yield return null;
            }

        }

        /// <summary>
        /// In aging mode it returns without waiting for input. Without a timer it waits only for
        /// the pad to report completion.
        /// </summary>
        IEnumerator CoInputStep()
        {
            if (m_timer != null)
            {
                m_timer.ResumeTimer();
            }
            if (OBLAZAAgingPlayManager.EnableAging)
            {
                yield break;
            }
            while (!m_numberPad.IsComplete && (m_timer == null || (m_timer != null && !m_timer.IsFinish)))
            {
                yield return null;
            }
        }

        /// <summary>
        /// The connection-wait text is always shown for at least c_waitDisplayTime. After that the
        /// step polls until the callback moves m_tmpStatus off PROCESSING.
        /// </summary>
        IEnumerator CoCardChackStep()
        {
            m_tmpStatus = Status.PROCESSING;
            m_infoText.text = c_connectionWaitText;
            if (m_timer != null)
            {
                m_timer.PauseTimer();
            }

            // サーバーにカードパスワード送信
            CYNEBEX.XrpcModuleCardmng.XrpcMethodAuthpass.Request(
                UJKPlaySession.Instance.refId,
                m_numberPad.GetInputString(),
                (xrpc, cb_param) =>
                {
                    StatusCode = xrpc.Status.status_code;
                    // Set on every response, success or not. This flag, not m_tmpStatus, decides
                    // whether CoStepFlow offers another attempt.
                    isPasswordIncollect = StatusCode == 116;
                    if (xrpc.Status.HasError())
                    {
                        // エラーの場合
                        ErrorCode = xrpc.Status.fault_code;
                        Debug.Log($"Auth Status : fault {xrpc.Status.status_code}");
                        m_tmpStatus = Status.ERROR_AUTH;

                    }
                    else
                    {
                        Debug.Log("Auth Status : success");
                        m_tmpStatus = Status.COMPLETE;
                    }
                },
                null);

            yield return new WaitForSeconds(c_waitDisplayTime);
            while (m_tmpStatus == Status.PROCESSING)
            {
                // 認証完了を待つ
                yield return null;
            }

            // In aging mode any response is treated as success.
            if (OBLAZAAgingPlayManager.EnableAging)
            {
                m_tmpStatus = Status.COMPLETE;
            }
            // エラーの場合
            if (m_tmpStatus == Status.ERROR_AUTH)
            {
                // Retry case: the input is cleared and the prompt asks again. Only the shared wait
                // at the end of this step follows. The two final-failure branches wait here and
                // again at the end, for 4 seconds in all.
                if (m_count < m_redoMax && StatusCode == 116)
                {
                    m_numberPad.ResetInput();
                    m_infoText.text = c_errorOneMoreText;
                    UJKAudio.PlaySfx("SFX_SYS_CANCEL2");
                }
                else if (StatusCode == 116)
                {
                    m_infoText.text = c_errorNoMoreText;
                    UJKAudio.PlaySfx("SFX_SYS_CANCEL2");
                    yield return new WaitForSeconds(c_resultDisplayTime);
                }
                else
                {
                    m_infoText.text = c_errorConnectionText;
                    UJKAudio.PlaySfx("SFX_SYS_CANCEL2");
                    yield return new WaitForSeconds(c_resultDisplayTime);
                }
            }
            else
            {
                if (m_tmpStatus == Status.COMPLETE)
                {
                    m_infoText.text = c_completeText;
                    UJKAudio.PlaySfx("SFX_SYS_EPASS1");
                    // The entered PIN is kept only after a successful check.
                    CardPass = m_numberPad.GetInputString();
                }
            }

            yield return new WaitForSeconds(c_resultDisplayTime);
        }

        /// <summary>
        /// A negative result means failure, and only -6 sets isPasswordIncollect. The retry message
        /// appears whenever attempts remain, even for other codes, but the loop then ends because
        /// the flag is false. In that case m_tmpStatus stays PROCESSING and becomes ERROR_AUTH in
        /// CoOutStep.
        /// </summary>
        IEnumerator CoPaseliChackStep()
        {
            AvsEa3CoinTypes.EA3_EACOIN_ERROR result;
            result = UJKPlaySession.Instance.PaseliReauth(m_numberPad.GetInputString());
            if ((int)result < 0)
            {
                ErrorCode = (int)result;
                if((int)result == -6)
                {
                    isPasswordIncollect = true;
                }
                else
                {
                    isPasswordIncollect = false;
                }
                // エラーの場合
                if (m_count < m_redoMax)
                {
                    m_infoText.text = c_errorOneMoreText;
                    UJKAudio.PlaySfx("SFX_SYS_CANCEL2");
                    m_numberPad.ResetInput();
                }
                else
                {
                    m_infoText.text = c_errorNoMoreText;
                    UJKAudio.PlaySfx("SFX_SYS_CANCEL2");
                    yield return new WaitForSeconds(c_waitDisplayTime);
                    m_tmpStatus = Status.ERROR_AUTH;
                }
            }
            else
            {
                ErrorCode = 0;
                m_infoText.text = c_completeText;
                UJKAudio.PlaySfx("SFX_SYS_EPASS1");
                yield return new WaitForSeconds(c_waitDisplayTime);
                m_tmpStatus = Status.COMPLETE;
            }
        }

        /// <summary>
        /// The 0.5 s wait gives the "out" transition time to start before CoWaitAnimationFinish
        /// reads normalizedTime.
        /// </summary>
        IEnumerator CoOutStep()
        {
            if (m_titleAnimator != null)
                m_titleAnimator.SetTrigger("out");

            if (m_dialogAnimator != null)
                m_dialogAnimator.SetTrigger("out");

            yield return new WaitForSeconds(0.5f);

            yield return CoWaitAnimationFinish(m_titleAnimator);
            yield return CoWaitAnimationFinish(m_dialogAnimator);

            // PROCESSING here means a timeout or a failure that set no final status, so it is
            // reported as ERROR_AUTH.
            if(m_tmpStatus == Status.PROCESSING)
            {
                DialogStatus = Status.ERROR_AUTH;
            }
            else
            {
                DialogStatus = m_tmpStatus;
            }

        }

        /// <summary>
        /// Polls the "Base Layer" state until normalizedTime reaches 0.9. It stops early if the
        /// animator is destroyed, and it returns at once for a null animator.
        /// </summary>
        IEnumerator CoWaitAnimationFinish(Animator animator)
        {
            if (animator != null)
            {
                var layerIndex = animator.GetLayerIndex("Base Layer");
                AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(layerIndex);
                while (state.normalizedTime < 0.9f)
                {
                    yield return null;
                    if (animator == null)
                    {
                        yield break;
                    }
                    state = animator.GetCurrentAnimatorStateInfo(layerIndex);
                }
            }
        }

        /// <summary>
        /// AuthDialogCreator calls this in the same continuation as Instantiate, before the
        /// dialog's Start runs, so CoStepFlow sees the type.
        /// </summary>
        public void SetAuthType(AuthDialogCreator.DialogAuthType type)
        {
            authType = type;
        }

    }
}
