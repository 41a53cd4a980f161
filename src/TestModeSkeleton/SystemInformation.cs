/*
 * Shows identification and version strings read from the Avs class, and keeps an activation line
 * hidden until a held Test key reveals it. Start fills all texts once through SetText, starts
 * SecretComand to watch the Test key alongside, and leaves when exit is pressed. IDs and keys are
 * split into hyphen-separated groups of four by HyphenInsertedString. GetGameVersion separately
 * turns the assembly version into a build timestamp string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TestModeSkeleton
{
    /// <summary>
    /// テスト画面 - システム情報
    /// </summary>
    public class SystemInformation : TestModeBase
    {
        /// <summary>
        /// Seconds the Test key must be held without release to reveal the activation line.
        /// </summary>
        private static float MaxWaitTIme = 3.0f;

        /// <summary>
        /// SOFT IDコード
        /// </summary>
        [SerializeField, Tooltip("SOFT ID CODE")]
        Text softIDCodeText;

        /// <summary>
        /// bootstrapバージョン
        /// </summary>
        [SerializeField, Tooltip("BOOTSTRAP VERSION")]
        Text bootstrapVersionText;

        /// <summary>
        /// avsバージョン
        /// </summary>
        [SerializeField, Tooltip("AVS VERSION")]
        Text avsVersionText;

        /// <summary>
        /// システムID
        /// </summary>
        [SerializeField, Tooltip("SYSTEM ID")]
        Text systemIDText;

        /// <summary>
        /// ハードウェアID
        /// </summary>
        [SerializeField, Tooltip("HARDWARE ID")]
        Text hardwareIDText;

        /// <summary>
        /// アカウントキー
        /// </summary>
        [SerializeField, Tooltip("ACCOUNT KEY")]
        Text accountKeyText;

        /// <summary>
        /// ライセンスキー
        /// </summary>
        [SerializeField, Tooltip("LICENSE KEY")]
        Text licenseKeyText;

        /// <summary>
        /// OSアクティベーション
        /// </summary>
        [SerializeField, Tooltip("OS ACTIVATION")]
        Text osActivation;

        // OS認証画面を表示するか
        bool isShowActivationDate = false;

        #region TestModeBaseの実装
        protected override string TitleName { get { return "<l>SYSTEM INFORMATION</l>"; } }
        IEnumerator Start()
        {
            help.Set(TestModeHelp.HelpType.Exit);

            // 表記の設定
            SetText();

            // OS認証画面表示コマンドを実行
            StartCoroutine(SecretComand());

            // SecretComand runs on its own, and leaving with exit does not wait for it.
            yield return new WaitUntil(() => SingletonBehaviour<TestModeInput>.Instance.IsMenuExit());
            Exit();
        }
        #endregion

        #region ローカルヘルパー
        /// <summary>
        /// 文字列にハイフンを付けて返す
        /// </summary>
        /// <param name="str"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public static string HyphenInsertedString(string str, int count = 4)
        {
            // 指定した数で区切った配列を作る
            var separate = System.Text.RegularExpressions.Regex.Matches(str, string.Format(@".{{1,{0}}}", count)).Cast<Match>().Select(m => m.Value);

            // 分割した配列にハイフンを挟んで結合する
            return string.Join("-", separate);
        }
        /// <summary>
        /// 各種情報を設定する
        /// </summary>
        private void SetText()
        {
            softIDCodeText.text = CYNEBEX.Avs.GetSoftIdCode();
            bootstrapVersionText.text = CYNEBEX.Avs.GetBootstrapVersion();
            avsVersionText.text = CYNEBEX.Avs.GetAvsVersion();
            // HyphenInsertedString matches the pattern .{1,4}, so "ABCDEFGHIJ" becomes
            // "ABCD-EFGH-IJ"; an empty string gives an empty result because nothing matches.
            systemIDText.text = HyphenInsertedString(CYNEBEX.Avs.GetSystemId());
            hardwareIDText.text = HyphenInsertedString(CYNEBEX.Avs.GetHardwareId());
            accountKeyText.text = HyphenInsertedString(CYNEBEX.Avs.GetAccountId());
            licenseKeyText.text = HyphenInsertedString(CYNEBEX.Avs.GetLicenseId());
            osActivation.text = GetOsActivationDate();
            // The activation text is filled now, but its parent row stays hidden until
            // SecretComand finishes.
            osActivation.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// OS認証日時を取得する
        /// </summary>
        /// <returns></returns>
        private string GetOsActivationDate()
        {
            KAM.Win10ActLog.ACTIVATION_INFO actInfo = default(KAM.Win10ActLog.ACTIVATION_INFO);
            KAM.Win10ActLog.GetLastActLog(ref actInfo);
            // The builder's capacity, 32, is passed along with it as the buffer size for the
            // timestamp call.
            StringBuilder str = new StringBuilder(32);
            if (actInfo.count > 0)
            {
                KAM.Win10ActLog.GetTimestampString(actInfo.lastGenerateTime, str, str.Capacity);
                // The log count follows a hyphen, giving "<timestamp>-3" for three entries; with
                // no entries the text is just "-".
                str.Append(string.Format("-{0}", actInfo.count));
            }
            else
            { 
                str.Append("-");
            }

            return str.ToString();
        }

        /// <summary>
        /// ゲームバージョンを取得する
        /// </summary>
        public static string GetGameVersion()
        {
            // アセンブリから直接ビルド時間を取得する。
            var v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            // Build counts days and Revision counts two-second units from the base date in the
            // code. For example, Build 100 and Revision 1800 give 100 days plus 3600 seconds, so
            // the time part formats as ".010000".
            var buildTime = new DateTime(2000, 1, 1)
                .AddDays(v.Build)
                .AddSeconds(v.Revision * 2);

            return string.Format("{0:yyyyMMdd.HHmmss}", buildTime);
        }

        /// <summary>
        /// テストボタンを一定時間押し続けると、隠しコマンドが発動し、OS認証日時を表示する
        /// </summary>
        private IEnumerator SecretComand()
        {
            float pushTime = 0f;
            // 規定以内に一定時間押し続けたらOS認証時間を表示
            while (!isShowActivationDate && pushTime < MaxWaitTIme)
            {
                // Held time grows by deltaTime each pressed frame, and any frame without the key
                // resets it to zero, so only one continuous hold counts.
                if (SingletonBehaviour<TestModeInput>.Instance.IsPress(TestModeInput.Key.Test))
                {
                    pushTime += Time.deltaTime;
                }
                else
                {
                    pushTime = 0;
                }
                yield return null;
            }

            // The loop ends once pushTime reaches MaxWaitTIme; at 60 frames per second that is
            // about 180 consecutive pressed frames.
            osActivation.transform.parent.gameObject.SetActive(true);
        }
        #endregion
    }
}
