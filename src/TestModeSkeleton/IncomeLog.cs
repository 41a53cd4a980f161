/*
 * Runs a password-protected income log screen as a chain of state functions, which a
 * StateFuncManager calls once per frame from the Start coroutine. The flow starts at password
 * entry. A special operation there branches into a password change sequence (old password, two new
 * entries, then a request whose status is polled). A finished entry instead requests the income
 * log and polls until the status is no longer busy. On success the fetched logs are written into
 * every page object in one frame. Six page states then form a ring that page go and page back move
 * around.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using CYNEBEX;
using static CYNEBEX.AvsEa3Coin;
using static CYNEBEX.AvsEa3CoinTypes;
using TestModeSkeleton.CabinetDef;
using TestModeSkeleton.TestModeExtensions;
using Logger = CYNEBEX.Logger;

namespace TestModeSkeleton
{
    [RequireComponent(typeof(VirtualCoinPassWord))]
    public class IncomeLog : VirtualCoinBase
    {
        /// <summary>
        /// Keyed by each component's Body name. The lookups below need the names NormalPassWord,
        /// OldPassWord, NewPassWordTry1 and NewPassWordTry2 to exist, or the indexer throws.
        /// </summary>
        Dictionary<string, VirtualCoinPassWord> passWords;
        /// <summary>
        /// Filled through ref in StateSetLog and read again by each page state when it starts, so
        /// page states must only run after StateSetLog.
        /// </summary>
        ea3_eacoin_logs logs;

		[Tooltip("パスワードオブジェクト")]
        [SerializeField] GameObject passWordObject;

		[Tooltip("過去7日間のインカム集計オブジェクト")]
        [SerializeField] GameObject last7DaysObject;
		[Tooltip("過去2ヵ月間のインカム集計オブジェクト")]
        [SerializeField] GameObject last2MonthsObject;
		[Tooltip("過去52週のインカム集計オブジェクト")]
        [SerializeField] GameObject last52WeeksObject;
		[Tooltip("曜日ごとの集計オブジェクト")]
        [SerializeField] GameObject eachDayObject;
		[Tooltip("時間ごとの集計オブジェクト")]
        [SerializeField] GameObject eachHourObject;
		[Tooltip("詳細オブジェクト")]
        [SerializeField] GameObject detailObject;

		[Tooltip("集計期間テキスト")]
        [SerializeField] Text countingText;

        protected override string SubTitleName { get { return "<l>" + "INCOME LOG" + "</l>"; } }

		// Use this for initialization
		IEnumerator Start()
		{
			// ToDictionary throws if two VirtualCoinPassWord components share a Body name.
			passWords = GetComponents<VirtualCoinPassWord>().ToDictionary(c => c.Body.name);
			countingText.text = "";

			// The loop never ends and yields every frame, so each state function runs once per
			// frame and must return without waiting.
			var manager = new StateFuncManager(StatePassWord);
			while(true)
			{
				manager.Update();
				yield return null;
			}
		}

		// ---------------------------------------------------------------------

		void StatePassWord(StateFuncManager manager, object param)
		{
			var passWord = passWords["NormalPassWord"];
			// Setup runs only on the state's first frame; the checks below run every frame.
			if(manager.IsStart)
			{
				passWord.SetActive(true);
				notice.StartInputPassWord();
				help.Set(TestModeHelp.HelpType.ChangePassWord);
			}
			
			// The order of checks gives special operation priority over menu exit, and both over a
			// finished entry in the same frame.
			if(SingletonBehaviour<TestModeInput>.Instance.IsSpecialOperation())
			{
				passWord.SetActive(false);
				manager.Change(StateChangePassWord);
			}
			else if(SingletonBehaviour<TestModeInput>.Instance.IsMenuExit())
			{
				passWord.SetActive(false);
				manager.Change(StateExit);
			}
			else if(passWord.IsFinished())
			{
				passWord.SetActive(false);
				passWordObject.SetActive(false);
				manager.Change(StateGetLog);
			}
		}

		// ---------------------------------------------------------------------

		void StateChangePassWord(StateFuncManager manager, object param)
		{
			// Shows the given entry on the first frame of a step and moves to nextStep once it
			// reports finished. Entries stay visible until the check step hides all three
			// together.
			Action<VirtualCoinPassWord, string> runner = (VirtualCoinPassWord passWord, string nextStep) => {
				if(manager.IsStepStart)
				{
					passWord.SetActive(true);
				}

				if(passWord.IsFinished())
				{
					manager.SetStep( nextStep );
				}
			};

			switch(manager.Step)
			{
			// The empty step is the state's first frame; it shows the notice and help once, then
			// moves to entering the old password.
			case "":
				
				notice.StartChangingPassWord();
				help.Set(TestModeHelp.HelpType.ChangePassWordExit);
				manager.SetStep("old");
				break;
			case "old":
				{
					runner( passWords["OldPassWord"], "try1" );
				}
				break;
			case "try1":
				{
					runner( passWords["NewPassWordTry1"], "try2" );
				}
				break;
			case "try2":
				{
					runner( passWords["NewPassWordTry2"], "check" );
				}
				break;
			case "check":
				{
					// The comparisons and the change request run only on the step's first frame.
					// Later frames only poll the status below, which is also polled in that first
					// frame right after the request.
					if(manager.IsStepStart)
					{
						{
							var (old_pw, try1_pw, try2_pw) = ( passWords["OldPassWord"], passWords["NewPassWordTry1"], passWords["NewPassWordTry2"] );
							Logger.Log("password change: old, try1, try2 entered");

							var pws = new List<VirtualCoinPassWord>() { old_pw, try1_pw, try2_pw };
							pws.ForEach(c => c.SetActive(false));
						}

						{
							var (old_input, new_input_try1, new_input_try2) = ( passWords["OldPassWord"].Input, passWords["NewPassWordTry1"].Input, passWords["NewPassWordTry2"].Input );

							// チェック：try1とtry2が違う
							if(new_input_try1 != new_input_try2)
							{
								notice.StartWrongConfirmationPassWord();
								manager.SetStep("result");
								return;
							}
							// チェック：oldパスワードとtry1パスワードが同じ
							else if(old_input == new_input_try1)
							{
								notice.StartNotChangePassWord();
								manager.SetStep("result");
								return;
							}

							notice.StartConfirming();

							// Starts the change request. Its outcome arrives through
							// Ea3EacoinQuertGeneralStatus, where BUSY means the step stays on
							// "check" and polls again next frame.
							Ea3EacoinOpchpass(old_input, new_input_try1);
						}
					}

					switch(Ea3EacoinQuertGeneralStatus())
					{
					case EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_BUSY:
						break;
					case EA3_EACOIN_ERROR.EA3_EACOIN_ERR_AUTH:
						{
							notice.StartWrongPassWord();
							manager.SetStep("result");
						}
						break;
					case EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE:
						{
							notice.StartChangedPassWord();
							manager.SetStep("result");
						}
						break;
					case EA3_EACOIN_ERROR.EA3_EACOIN_ERR_MAINTENANCE:
						{
							notice.StartPaseliMaintenance();
							manager.SetStep("result");
						}
						break;
					case EA3_EACOIN_ERROR.ERR_NO_AVAILABLE:
					case EA3_EACOIN_ERROR.ERR_SERVICE_UNAVAILABLE:
						{
							notice.StartPaseliNotAvailable();
							manager.SetStep("result");
						}
						break;
					default:
						{
							notice.StartUnExpectedPassWordError();
							manager.SetStep("result");
						}
						break;
					}
				}
				break;
			case "result":
				// Keeps the outcome message up for MessageWaitingSec before leaving.
				if(manager.StepSec > MessageWaitingSec)
				{
					manager.Change(StateExit);
				}
				break;
			}

			// 強制終了
			if(manager.Step != "check" && manager.Step != "result" && SingletonBehaviour<TestModeInput>.Instance.IsMenuExit())
			{
				manager.Change(StateExit);
			}
		}

		// ---------------------------------------------------------------------

		void StateGetLog(StateFuncManager manager, object param)
		{
			switch(manager.Step)
			{
			case "":
				notice.StartConfirming();
				// Sends the password typed into the normal entry, then polls its status from the
				// next frame on.
				Ea3EacoinIncomelog( passWords["NormalPassWord"].Input );
				manager.SetStep("wait");
				return;
			case "wait":
				switch(Ea3EacoinQuertGeneralStatus())
				{
				case EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_BUSY:
					break;
				case EA3_EACOIN_ERROR.EA3_EACOIN_ERR_AUTH:
					notice.StartWrongPassWord();
					manager.SetStep("ng");
					break;
				case EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE:
					notice.StartConfirmed();
					manager.SetStep("ok");
					break;
				case EA3_EACOIN_ERROR.EA3_EACOIN_ERR_MAINTENANCE:
					notice.StartPaseliMaintenance();
					manager.SetStep("ng");
					break;
				case EA3_EACOIN_ERROR.ERR_NO_AVAILABLE:
				case EA3_EACOIN_ERROR.ERR_SERVICE_UNAVAILABLE:
					notice.StartPaseliNotAvailable();
					manager.SetStep("ng");
					break;
				default:
					notice.StartPaseliUnExpectedError();
					manager.SetStep("ng");
					break;
				}
				break;
			case "ok":
				// A success message stays for MessageWaitingSec. Then the notice is stopped before
				// the page data is filled.
				if(manager.StepSec > MessageWaitingSec)
				{
					notice.Stop();
					manager.Change(StateSetLog);
				}
				break;
			case "ng":
				if(manager.StepSec > MessageWaitingSec)
				{
					manager.Change(StateExit);
				}
				break;
			}
		}

		// ---------------------------------------------------------------------

		void StateSetLog(StateFuncManager manager, object param)
		{
			// Runs in a single frame: fetches the logs once, fills every page object, then changes
			// straight to the first page.
			Ea3EacoinIncomelogGet( ref logs );

			// Matches strings of exactly two digits, such as "07". It is passed to the child
			// search helpers to pick out the numbered Text items of the month and detail rows.
			var regex = new System.Text.RegularExpressions.Regex(@"^\d\d$");
			
			// 過去7日間
			{
				var lg = logs.last7days;

				// Values are passed in this order: today, average, total, then the summary
				// entries.
				var target = new List<int>(){ lg.today, lg.average, lg.total };
				target.AddRange(lg.summary);

				TestModeSceneUtility.SetBookKeepingText(target, last7DaysObject);
			}

			// 過去2ヵ月間
			{
				var lg = logs.lastmonths;
				
				// Every monthly slot is written, and its child is found as Month1, Month2 and so
				// on. Slots at or past monthly_len get an empty label but still have their summary
				// set.
				for( int i=0 ; i<lg.monthly.Length ; ++i )
				{
					var target = lg.monthly[i];
					var obj = last2MonthsObject.FindChild(string.Format("Month{0}", i+1));
					obj.GetComponent<Text>().text = i<lg.monthly_len ? string.Format("{0}-{1:00}", target.year, target.month) : "";

					TestModeSceneUtility.SetBookKeepingText(target.summary, obj);

					// Hides the numbered day cells beyond the month's day count. For example,
					// mdays 30 skips the first 30 matches and deactivates the rest.
					obj.FindChildGameObjectsRecursively<Text>(regex).Skip(target.mdays).ToList().ForEach(o => o.SetActive(false));
				}
			}

			// 過去52週
			{
				var lg = logs.last52weeks;
				TestModeSceneUtility.SetBookKeepingText(lg.summary, last52WeeksObject);
			}

			// 曜日ごと
			{
				var lg = logs.eachday;
				TestModeSceneUtility.SetBookKeepingText(lg.summary, eachDayObject);
			}

			// 時間ごと
			{
				var lg = logs.eachhour;
				TestModeSceneUtility.SetBookKeepingText(lg.summary, eachHourObject);
			}

			// Returns the two-digit-named Text components under the named child of the detail
			// object; each column below is filled in that order.
			var FindChildUIText = new Func<string, List<Text>>(s => detailObject.FindChild(s)?.FindChildComponents<Text>(regex));

			// 通算詳細
			{
				var lg = logs.detail;

				// Row i gets entry i while i is below detail_len, and rows past it are blanked.
				// The same index pattern repeats for each column, and the string fields have NUL
				// characters trimmed from both ends.
				var i = 0;
				foreach(var obj in FindChildUIText("DateTime"))
				{
					obj.text = i < lg.detail_len ? lg.detail[i].date.Trim('\0') : "";
					++i;
				}
				i = 0;
				foreach(var obj in FindChildUIText("Consume"))
				{
					obj.text = i < lg.detail_len ? TestModeSceneUtility.BookKeepingTextConverter(lg.detail[i].consume) : "";
					++i;
				}
				i = 0;
				foreach(var obj in FindChildUIText("Supply"))
				{
					obj.text = i < lg.detail_len ? TestModeSceneUtility.BookKeepingTextConverter(lg.detail[i].service) : "";
					++i;
				}
				i = 0;
				foreach(var obj in FindChildUIText("Card"))
				{
					obj.text = i < lg.detail_len ? lg.detail[i].cardno.Trim('\0') : "";
					++i;
				}
			}

			// ヘルプを出す
			help.Set(TestModeHelp.HelpType.IncomeLog);

			manager.Change(StateLast7Days);
		}

		// ---------------------------------------------------------------------

		void StateLast7Days(StateFuncManager manager, object param)
		{
			var obj = last7DaysObject.gameObject;
			if(manager.IsStart)
			{
				var lg = logs.last7days;

				SetSubSubTitle("<l>" + "COIN DATA OF LAST 7 DAYS" + "</l>");
				// A nonzero processing flag means the section has no usable data. The period text
				// then shows the red no-data message and an error notice replaces the page.
				SetCountingText(lg.sumfrom, lg.sumto, lg.processing != 0);

				if(lg.processing != 0)
				{
					notice.StartPaseliErrorTryAgain();
				}
				else
				{
					obj.SetActive(true);
				}
			}

			// Go leads to the next page, and back wraps around to Detail. The callback hides this
			// page and stops its notice only when the page changes.
			CheckNextState(manager, StateLast2Months, StateDetail, () => { 
				obj.SetActive(false);
				notice.Stop();
			});
		}

		void StateLast2Months(StateFuncManager manager, object param)
		{
			var obj = last2MonthsObject.gameObject;
			if(manager.IsStart)
			{
				var lg = logs.lastmonths;

				SetSubSubTitle("<l>" + "COIN DATA OF LAST 2 MONTHS" + "</l>");
				SetCountingText(lg.sumfrom, lg.sumto, lg.processing != 0);

				if(lg.processing != 0)
				{
					notice.StartPaseliErrorTryAgain();
				}
				else
				{
					obj.SetActive(true);
				}
			}

			CheckNextState(manager, StateLast52Weeks, StateLast7Days, () => { 
				obj.SetActive(false);
				notice.Stop();
			});
		}

		void StateLast52Weeks(StateFuncManager manager, object param)
		{
			var obj = last52WeeksObject.gameObject;
			if(manager.IsStart)
			{
				var lg = logs.last52weeks;

				SetSubSubTitle("<l>" + "COIN DATA OF LAST 52 WEEKS" + "</l>");
				SetCountingText(lg.sumfrom, lg.sumto, lg.processing != 0);

				if(lg.processing != 0)
				{
					notice.StartPaseliErrorTryAgain();
				}
				else
				{
					obj.SetActive(true);
				}
			}

			CheckNextState(manager, StateEachDay, StateLast2Months, () => { 
				obj.SetActive(false);
				notice.Stop();
			});
		}

		void StateEachDay(StateFuncManager manager, object param)
		{
			var obj = eachDayObject.gameObject;
			if(manager.IsStart)
			{
				var lg = logs.eachday;

				SetSubSubTitle("<l>" + "COIN DATA OF EACH DAY" + "</l>");
				SetCountingText(lg.sumfrom, lg.sumto, lg.processing != 0);

				if(lg.processing != 0)
				{
					notice.StartPaseliErrorTryAgain();
				}
				else
				{
					obj.SetActive(true);
				}
			}

			CheckNextState(manager, StateEachHour, StateLast52Weeks, () => { 
				obj.SetActive(false);
				notice.Stop();
			});
		}

		void StateEachHour(StateFuncManager manager, object param)
		{
			var obj = eachHourObject.gameObject;
			if(manager.IsStart)
			{
				var lg = logs.eachhour;

				SetSubSubTitle("<l>" + "COIN DATA OF EACH HOUR" + "</l>");
				SetCountingText(lg.sumfrom, lg.sumto, lg.processing != 0);

				if(lg.processing != 0)
				{
					notice.StartPaseliErrorTryAgain();
				}
				else
				{
					obj.SetActive(true);
				}
			}

			CheckNextState(manager, StateDetail, StateEachDay, () => { 
				obj.SetActive(false);
				notice.Stop();
			});
		}

		void StateDetail(StateFuncManager manager, object param)
		{
			var obj = detailObject.gameObject;
			if(manager.IsStart)
			{
				var lg = logs.detail;

				SetSubSubTitle("<l>" + "DETAIL" + "</l>");
				// The detail page has a single collection date instead of a from-to period.
				SetCountingText(lg.sumdate, lg.processing != 0);

				if(lg.processing != 0)
				{
					notice.StartPaseliErrorTryAgain();
				}
				else
				{
					obj.SetActive(true);
				}
			}

			// Go wraps around to the first page, closing the ring of six pages.
			CheckNextState(manager, StateLast7Days, StateEachHour, () => { 
				obj.SetActive(false);
				notice.Stop();
			});
		}

		// ---------------------------------------------------------------------

		void StateExit(StateFuncManager manager, object param)
		{
			notice.Stop();
			manager.ChangeIdle();
			Exit();
		}

		// ---------------------------------------------------------------------

		void CheckNextState(StateFuncManager manager, StateFuncManager.State go, StateFuncManager.State back, UnityEngine.Events.UnityAction action)
		{
			if(SingletonBehaviour<TestModeInput>.Instance.IsBookKeepingPageGo())
			{
				manager.Change(go);
				action();
			}
			else if(SingletonBehaviour<TestModeInput>.Instance.IsBookKeepingPageBack())
			{
				manager.Change(back);
				action();
			}
			else if(SingletonBehaviour<TestModeInput>.Instance.IsMenuExit())
			{
				manager.Change(StateExit);
			}
		}

		// ---------------------------------------------------------------------

		void SetCountingText(string sumdate, bool is_processing)
		{
			countingText.text = "<l>DATA COLLECTION DATE</l>" + "\n";
			// Null, empty, or a processing section all give the red no-data line.
			if(is_processing || string.IsNullOrEmpty(sumdate))
			{
				countingText.text += "<color=red><l>NO DATA COLLECTED</l></color>";
			}
			else
			{
				countingText.text += sumdate.Trim('\0');
			}

			// The full text, including the heading, is handed to SetLocalizedText after being
			// built.
			countingText.SetLocalizedText(countingText.text);
		}

		void SetCountingText(string sumfrom, string sumto, bool is_processing)
		{
			countingText.text = "<l>DATA COLLECTION PERIOD</l>" + "\n";
			if(is_processing || string.IsNullOrEmpty(sumfrom) || string.IsNullOrEmpty(sumto))
			{
				countingText.text += "<color=red><l>NO DATA COLLECTED</l></color>";
			}
			else
			{
				// Both ends are NUL-trimmed and joined with a full-width tilde, giving "from～to".
				countingText.text += sumfrom.Trim('\0') + "～" + sumto.Trim('\0');
			}

			countingText.SetLocalizedText(countingText.text);
		}
    }
}
