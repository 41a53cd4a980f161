/*
 * Shows a card holder's play log in test mode through a frame-driven state machine. Start turns
 * the card reader on and calls StateFuncManager.Update every frame, starting in StateCardOn.
 * States then pass control in order: a card touch stores its type and id, the password panel
 * collects a number, StateGetLog sends the log request and polls its status, and StateSetLog
 * copies the returned log into the named Text rows for StateDisplayLog. Exit from the card,
 * password or display states, and any failed request, ends in StateExit, which turns the reader
 * off.
 */
using System.Text.RegularExpressions;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using static CYNEBEX.AvsEa3Coin;
using static CYNEBEX.AvsEa3CoinTypes;
using static CYNEBEX.AvsTypes;
using TestModeSkeleton.TestModeExtensions;

namespace TestModeSkeleton
{
	[RequireComponent(typeof(VirtualCoinPassWord))]
	public class PlayersLog : VirtualCoinBase
	{
		protected override string SubTitleName => "<l>PLAYER'S LOG</l>";

		[Tooltip("ログオブジェクト"),SerializeField] GameObject logObject;

		[SerializeField, Tooltip("ログ情報")] Text logInfoText;

		VirtualCoinPassWord passWord;
		/// <summary>
		/// cardType and cardId keep their initial values until a card touch in StateCardOn replaces
		/// them.
		/// </summary>
		CardType cardType = CardType.NFC;
		string cardId = "";
		/// <summary>
		/// Filled by StateSetLog and read again by StateDisplayLog.
		/// </summary>
		ea3_eacoin_log_detail log;

		IEnumerator Start()
		{
			passWord = GetComponent<VirtualCoinPassWord>();
			logInfoText.text = "";

			UJKIO.SetBoolean(BooleanOutputType.CardReader, true);

			var manager = new StateFuncManager(StateCardOn);
			while (true)
			{
				manager.Update();
				yield return null;
			}
		}

		void StateCardOn(StateFuncManager manager, object param)
		{
			if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExit())
			{
				manager.Change(StateExit);
				return;
			}

			if (manager.IsStart)
			{
				help.Set(TestModeHelp.HelpType.Exit);
				notice.StartEAmusementPassOn();
			}

			// The state waits here, frame after frame, until the input reports a touch.
			var res = SingletonBehaviour<TestModeInput>.Instance.GetCardInfo();
			if (res.isTouch)
			{
				// カードが読まれたら
				cardType = res.cardType;
				cardId = res.cardId;
				manager.Change(StatePassWord);
			}
		}

		void StatePassWord(StateFuncManager manager, object param)
		{
			if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExit())
			{
				passWord.SetActive(false);
				manager.Change(StateExit);
				return;
			}

			if (manager.IsStart)
			{
				help.Set(TestModeHelp.HelpType.PlayersLog);
				passWord.SetActive(true);
				notice.StartInputPassWordNumber();
			}

			// The password panel is hidden before moving on so it does not stay over the notice
			// during the request.
			if (passWord.IsFinished())
			{
				passWord.SetActive(false);
				manager.Change(StateGetLog);
			}
		}

		void StateGetLog(StateFuncManager manager, object param)
		{
			switch (manager.Step)
			{
				// The empty step runs once on entry: it sends the request and moves to "wait",
				// which polls the general status every frame.
				case "":
					notice.StartConfirming();
					Ea3EacoinPlayerlog(cardType, cardId, passWord.Input);
					manager.SetStep("wait");
					break;
				case "wait":
					var ret = Ea3EacoinQuertGeneralStatus();
					// Codes with no case here also leave the step at "wait", so polling continues.
					switch (ret)
					{
						case EA3_EACOIN_ERROR.AVSEA3COIN_NOT_OPE:
						case EA3_EACOIN_ERROR.AVSEA3COIN_NOT_NEED:
							notice.StartPaseliNotAvailable();
							manager.SetStep("ng");
							break;
						case EA3_EACOIN_ERROR.EA3_EACOIN_ERR_MAINTENANCE:
							notice.StartPaseliMaintenance();
							manager.SetStep("ng");
							break;
						case EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_OTHER:
						case EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_BUSY:
						case EA3_EACOIN_ERROR.AVSEA3COIN_ERR_NODATA:
						case EA3_EACOIN_ERROR.EA3_EACOIN_ERR_AUTH:
						case EA3_EACOIN_ERROR.AVSEA3COIN_ERR_EXP:
						case EA3_EACOIN_ERROR.AVSEA3COIN_ERR_NOTNEW:
						case EA3_EACOIN_ERROR.AVSEA3COIN_ERR_MAX:
							notice.StartPaseliUnExpectedError();
							manager.SetStep("ng");
							break;
						// A boot delay, money errors and the
						// read-in-progress status only update the notice and keep polling.
						case EA3_EACOIN_ERROR.AVSEA3COIN_ERR_STARTUP_FUG:
							notice.StartPaseliBootUpDelay();
							break;
						case EA3_EACOIN_ERROR.AVSEA3COIN_ERR_AUTH_ACCOUNT:
							notice.StartErrorAuthAccount();
							manager.SetStep("ng");
							break;
						case EA3_EACOIN_ERROR.AVSEA3COIN_UNREGISTERED_CARD:
							notice.StartCardIsNotRegistered();
							manager.SetStep("ng");
							break;
						case EA3_EACOIN_ERROR.AVSEA3COIN_DOUBLECHARGE_ERR:
						case EA3_EACOIN_ERROR.AVSEA3COIN_WITHDRAWALLIMIT_ERR:
						case EA3_EACOIN_ERROR.AVSEA3COIN_CHARGELIMIT_ERR:
						case EA3_EACOIN_ERROR.AVSEA3COIN_UPDATALIMIT_ERR:
						case EA3_EACOIN_ERROR.AVSEA3COIN_CARCHGCNT_ERROR:
						case EA3_EACOIN_ERROR.AVSEA3COIN_EXCEPDOUBLECHARGE_ERR:
						case EA3_EACOIN_ERROR.AVSEA3COIN_CONTINUOUSCOMERR_ERR:
						case EA3_EACOIN_ERROR.AVSEA3COIN_FORCEDWITHDRAWALLIMIT_ERR:
							notice.StartErrorMoneyWithDraw();
							break;
						case EA3_EACOIN_ERROR.AVSEA3COIN_READ_LOGINNG:
							notice.StartConfirming();
							break;
						// A card error goes back to waiting for a card touch instead of ending the
						// screen.
						case EA3_EACOIN_ERROR.AVSEA3COIN_CARD_NG:
							manager.Change(StateCardOn);
							break;
						case EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE:
							notice.StartConfirmed();
							manager.SetStep("ok");
							break;
					}

					break;
				case "ok":
					// Both "ok" and "ng" keep their notice on screen for MessageWaitingSec before
					// moving on.
					if (manager.StepSec > TestModeBase.MessageWaitingSec)
					{
						notice.Stop();
						manager.Change(StateSetLog);
					}
					break;
				case "ng":
					if (manager.StepSec > TestModeBase.MessageWaitingSec)
					{
						manager.Change(StateExit);
					}
					break;
			}
		}

		void StateSetLog(StateFuncManager manager, object param)
		{
			// Runs for one frame: it fetches the log, fills every row and moves straight to
			// StateDisplayLog.
			Ea3EacoinPlayerlogGet(ref log);

			// Matches only two-digit child names, so each group's numbered rows are picked and
			// other children are skipped.
			Regex regex = new Regex("^\\d\\d$");
			System.Func<string, System.Collections.Generic.List<Text>> GetTexts = (s) =>
			{
				var go = logObject.FindChild(s);
				if (go == null) return null;
				return go.FindChildComponents<Text>(regex);
			};

			int i = 0;
			foreach (var text in GetTexts("DateTime"))
			{
				// Row i shows entry i; rows at or past detail_len are blanked, so with detail_len
				// 3 every row from the fourth on is empty. Trailing '\0' padding is trimmed from
				// the fixed-length strings.
				text.text = (i < log.detail_len ? log.detail[i].date.Trim('\0') : "");
				i++;
			}
			i = 0;
			foreach (var text in GetTexts("Consume"))
			{
				text.text = (i < log.detail_len ? TestModeSceneUtility.BookKeepingTextConverter(log.detail[i].consume) : "");
				i++;
			}
			i = 0;
			foreach (var text in GetTexts("Supply"))
			{
				text.text = (i < log.detail_len ? TestModeSceneUtility.BookKeepingTextConverter(log.detail[i].service) : "");
				i++;
			}
			i = 0;
			foreach (var text in GetTexts("Card"))
			{
				text.text = (i < log.detail_len ? log.detail[i].cardno.Trim('\0') : "");
				i++;
			}

			// An empty collection date is shown as a red "no data" line instead of a blank.
			string dateString = (string.IsNullOrEmpty(log.sumdate) ? "<color=red><l>NO DATA COLLECTED</l></color>" : log.sumdate.Trim('\0'));
			logInfoText.SetLocalizedText($"<l>DATA COLLECTION DATE</l>\n{dateString}\n<l>BALANCE</l> {log.balance}");

			help.Set(TestModeHelp.HelpType.Exit);
			manager.Change(StateDisplayLog);
		}

		void StateDisplayLog(StateFuncManager manager, object param)
		{
			if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExit())
			{
				manager.Change(StateExit);
				return;
			}

			if (manager.IsStart)
			{
				// A nonzero processing flag shows the try-again notice and leaves the log hidden;
				// exit still works.
				if (log.processing != 0)
				{
					notice.StartPaseliErrorTryAgain();
					return;
				}

				logObject.SetActive(true);
			}
		}

		void StateExit(StateFuncManager manager, object param)
		{
			notice.Stop();
			manager.ChangeIdle();
			// The reader turned on in Start is switched off here, after the manager goes idle,
			// before leaving the screen.
			UJKIO.SetBoolean(BooleanOutputType.CardReader, false);
			Exit();
		}
	}
}
