/*
 * Displays service-button counts from CabinetManager.ServiceButtonLog: today's count, each of the
 * seven previous days, their total, and a list of logged press times. Everything is filled once in
 * Start from the daily list, where index 0 is today and indices 1 to 7 are earlier days; the
 * screen then waits for exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

namespace TestModeSkeleton
{
    /// <summary>
    /// テスト画面 - サービスボタンログ
    /// </summary>
    public class ServiceButtonLog : TestModeBase
    {
        [SerializeField]
        Text m_textToday;

        [SerializeField]
        Text m_textLast7DaysTotal;

        [SerializeField]
        Text[] m_textDaysHistorys;

        [SerializeField]
        GameObject m_ObjLog;

        // サービスボタンがセットされているか
        private TestModeInput.SwitchingOperation serviceButton = new TestModeInput.SwitchingOperation(TestModeInput.Key.Service);

        #region TestModeBaseの実装
        protected override string TitleName { get { return "<l>SERVICE BUTTON LOG</l>"; } }
        IEnumerator Start()
        {
            help.Set(TestModeHelp.HelpType.Exit);

            var dailyData = CabinetManager.ServiceButtonLog.GetDailyData();

            // 本日
            m_textToday.text = dailyData[0].ToString();

            int total = 0;
            // Missing or negative entries are skipped; for example, daily data [4, 3, -1, 2] gives
            // 3 + 2 = 5, because index 2 is negative and indices 4 to 7 do not exist.
            for (int i = 1; i <= 7; ++i)
            {
                if (dailyData.Count > i && dailyData[i] >= 0)
                {
                    total += dailyData[i];
                }
            }

            // 過去7日間のトータル
            m_textLast7DaysTotal.text = total.ToString();

            // 過去の累計
            for (int i = 1; i <= 7; ++i)
            {
                // Text slots are zero-based while day indices start at 1, so m_textDaysHistorys
                // needs at least seven entries.
                int index = i - 1;
                if (dailyData.Count > i && dailyData[i] >= 0)
                {
                    m_textDaysHistorys[index].text = dailyData[i].ToString();
                }
                else
                {
                    m_textDaysHistorys[index].text = "<color=red>-</color>";
                }
            }

            // サービスボタンログ履歴
            var logHistoyTimes = CabinetManager.ServiceButtonLog.GetOneDataHistory();
            for (int i = 0; i < logHistoyTimes.Count; i++)
            {
                CreateLogObject(i + 1, logHistoyTimes[i].ToString("yyyy-MM-dd HH:mm:ss"));
            }

            // 足りない分にハイフン（初期化、不正とか）を表示する
            for (int i = logHistoyTimes.Count; i < 20; i++)
            {
                // Pads the list to 20 rows; with 20 or more timestamps no padding row is added,
                // and every timestamp is still listed.
                CreateLogObject(i + 1, "<color=red>-</color>");
            }

            // インスタンス化したので隠す
            m_ObjLog.SetActive(false);

            yield return new WaitWhile(() => !SingletonBehaviour<TestModeInput>.Instance.IsMenuExit());
            Exit();
        }
        #endregion

        /// <summary>
        /// ログ用オブジェクトのインスタンシエイトと初期化
        /// </summary>
        GameObject CreateLogObject(int no, string timestamp)
        {
            // Clones the template under its own parent. The template is hidden afterwards, so only
            // the clones show, numbered "-1", "-2" and so on through their "head" child.
            var g = Instantiate(m_ObjLog, m_ObjLog.transform.parent);
            g.transform.Find("head").GetComponent<Text>().text = "-" + no.ToString();
            g.transform.Find("timestamp").GetComponent<Text>().text = timestamp;

            return g;
        }
    }
}
