/*
 * Runs an exhaustive file check through Bootstrap and shows its progress and outcome on a slider,
 * a percentage text and a result line. Start runs CoCheck, which polls Bootstrap.FcheckMain once
 * per frame and reports each status back through a callback. The loop ends only when the operator
 * presses exit, and FcheckFinish is called just before it does. If the last reported status was
 * still Checking, CoAbort shows an abort notice before Exit leaves the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CYNEBEX;
using UnityEngine.UI;
using UnityEngine.Events;

namespace TestModeSkeleton
{
    /// <summary>
    /// テスト画面 - データチェック
    /// </summary>
    public class RomCheck : TestModeBase
    {
        /// <summary>
        /// チェック対象デバイス
        /// </summary>
        private enum Device
        {
            MemoryCard,
            CD,
            HD,
            SSD
        }

        /// <summary>
        /// チェック状態
        /// </summary>
        private enum Status
        {
            Checking,
            Ok,
            Bad
        }

        /// <summary>
        /// 進行バー本体
        /// </summary>
        [SerializeField, Tooltip("進行バー本体")]
        Slider progressBarSlider;

        /// <summary>
        /// 進行パーセンテージ
        /// </summary>
        [SerializeField, Tooltip("進行パーセンテージ")]
        Text percentageText;

        /// <summary>
        /// 進行バー画像
        /// </summary>
        [SerializeField, Tooltip("進行バー画像")]
        Image progressBarImage;

        /// <summary>
        /// 結果表示
        /// </summary>
        [SerializeField, Tooltip("結果表示")]
        Text resultText;

        #region TestModeBaseの実装
        protected override string TitleName { get { return "<l>ROM CHECK</l>"; } }
        #endregion

        #region MonoBehaviour
        IEnumerator Start()
        {
            // Starts as Checking and is overwritten by the callback, so when CoCheck returns it
            // holds the last status reported before exit.
            Status status = Status.Checking;
            yield return CoCheck(s => status = s);

            // チェック途中で終了した場合は中断表示
            if (status == Status.Checking)
                yield return CoAbort();

            Exit();
        }
        #endregion

        #region ローカルメソッド
        /// <summary>
        /// デバイス名を取得する
        /// </summary>
        private string GetDeviceName(Device device)
        {
            // Maps a device to its display label; any value outside the four enum members yields
            // "?".
            switch (device)
            {
                case Device.MemoryCard:
                    return "MEMORY CARD";
                case Device.CD:
                    return "CD";
                case Device.HD:
                    return "HD";
                case Device.SSD:
                    return "SSD";
                default:
                    return "?";
            }
        }
        /// <summary>
        /// ROMチェック
        /// </summary>
        private IEnumerator CoCheck(UnityAction<Status> action)
        {
            // テキスト対応表
            Dictionary<Status, System.Tuple<Color, string>> map = new Dictionary<Status, System.Tuple<Color, string>> {
                { Status.Checking, System.Tuple.Create<Color, string>(Color.grey, "---") },
                { Status.Ok, System.Tuple.Create<Color, string>(Color.green, "<color=lime>OK</color>") },
                { Status.Bad, System.Tuple.Create<Color, string>(Color.red, "<color=red>BAD</color>") }
            };

            // 中止ボタン表示
            help.Set(TestModeHelp.HelpType.Abort);

            // bootstrapのチェックを起動
            Bootstrap.FcheckInit(1, Bootstrap.BT_FCHECK_MODE.BT_FCHECK_MODE_EXHAUSTIVE);
            // Only the HD label is requested, so the result line reads "HD : ..." throughout the
            // check.
            string deviceName = GetDeviceName(Device.HD);

            // チェック中はループ回って継続
            Status status = Status.Checking;
            // The same struct is passed by reference on every call, and its checked_files and
            // total_files are read after each call for the progress display.
            Bootstrap.bt_fcheck_stat stat = default(Bootstrap.bt_fcheck_stat);
            while (true)
            {
                // Any result other than in-progress or succeeded, including unlisted values, is
                // treated as Bad.
                switch (Bootstrap.FcheckMain(ref stat))
                {
                    case Bootstrap.BT_FCHECK.BT_FCHECK_STAT_INPROGRESS:
                        status = Status.Checking;
                        break;

                    case Bootstrap.BT_FCHECK.BT_FCHECK_STAT_SUCCEEDED:
                        status = Status.Ok;
                        break;

                    case Bootstrap.BT_FCHECK.BT_FCHECK_STAT_ERROR:
                    default:
                        status = Status.Bad;
                        break;
                }
                // Reported every frame, so the caller's copy matches the status of the last frame
                // before exit.
                action(status);

                // チェック前
                if (stat.total_files == 0)
                {
                    // Until a total is known the bar stays at zero, which also keeps the division
                    // below from seeing a zero total_files.
                    float p = 0.0f;
                    progressBarSlider.value = p;
                    percentageText.text = string.Format("{0:P}", p);
                    progressBarImage.color = map[status].Item1;
                    resultText.text = string.Format("{0} : {1}  ({2} / {3})", deviceName, map[status].Item2, stat.checked_files, stat.total_files);
                }
                // チェック開始後
                else
                {
                    // The 1f factor forces float division; for example 30 of 120 files gives 0.25,
                    // which the "{0:P}" format shows as 25 percent with two decimals.
                    float p = 1f * stat.checked_files / stat.total_files;
                    progressBarSlider.value = p;
                    percentageText.text = string.Format("{0:P}", p);
                    progressBarImage.color = map[status].Item1;
                    resultText.text = string.Format("{0} : {1}  ({2} / {3})", deviceName, map[status].Item2, stat.checked_files, stat.total_files);
                }

                // チェックが終わった場合は終了案内を表示
                if (status != Status.Checking)
                    help.Set(TestModeHelp.HelpType.Exit);

                // The loop keeps running after Ok or Bad, so the result stays on screen until exit
                // is pressed; this branch is the only way out, and it always calls FcheckFinish
                // first.
                if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExit())
                {
                    Bootstrap.FcheckFinish();
                    break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// BOOTSTRAPを強制終了する
        /// </summary>
        private IEnumerator CoAbort()
        {
            // 中止表示に切り替わったのち、ボタン入力受付
            notice.StartAbort();
            float start = Time.time;
            // The one-frame yield moves the first WaitUntil evaluation past the frame in which
            // exit ended the check.
            yield return null;

            // 1秒経過するか終了入力があるまで中止表示
            yield return new WaitUntil(() => Time.time - start >= 1f || SingletonBehaviour<TestModeInput>.Instance.IsMenuExit());
            notice.Stop();
        }
        #endregion
    }
}
