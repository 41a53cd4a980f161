/*
 * Runs the on-screen payment dialog. It loads the dialog prefab asynchronously, then drives one of
 * three coroutine flows: a Paseli check-in, a game-over notice, or the billing flow where the
 * player picks credit or Paseli. The billing flow loops over a selection step, an optional card
 * inquiry, an optional Paseli reauthorisation and the Paseli charge. It reports a BillingResult
 * through a callback once the window's exit animation ends. One TimerSystem added in Awake serves
 * every countdown and is lent to the caller's TimerObject while a step runs. Window and cursor
 * helpers each keep one variant visible.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ChaseGame.Timer;
using ChaseGame.Auth;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using TestModeSkeleton;

using CYNEBEX;
using CYNEBEX.XrpcModuleCardmngTypes;

using EA3_EACOIN_ERROR = CYNEBEX.AvsEa3CoinTypes.EA3_EACOIN_ERROR;

public class BillingDialog : MonoBehaviour
{
	#region シリアライズ

	[SerializeField] GameObject m_ObjTitle;
	[SerializeField] GameObject m_ObjLogo;
	[SerializeField] GameObject m_ObjTextShouhi;
	[SerializeField] GameObject m_ObjPlaySelect;
	[SerializeField] GameObject m_ObjCaution;
	[SerializeField] GameObject m_ObjTextMessage;
	[SerializeField] GameObject m_ObjReauth;
	[SerializeField] GameObject m_ObjWindowGray;
	[SerializeField] GameObject m_ObjWindowYellow;
	[SerializeField] GameObject m_ObjWindowRed;
	[SerializeField] GameObject m_ObjWindowGreen;
	[SerializeField] Animator	m_AnimatorTitle;
	[SerializeField] Animator	m_AnimatorWindow;

	// credit
	[SerializeField] GameObject			m_ObjInsertCoin;
	[SerializeField] TMP_Text			m_TextCoin;
	[SerializeField] TMP_Text			m_TextCredit;
	[SerializeField] GameObject			m_ObjCreditButtonOk;
	[SerializeField] GameObject			m_ObjCreditButtonNg;

	// paseli
	[SerializeField] TMP_Text			m_TextPaseli;
	[SerializeField] GameObject			m_ObjPaseliButton;
	[SerializeField] GameObject			m_ObjPaseliButtonOk;
	[SerializeField] GameObject			m_ObjPaseliButtonNg;

	// 3カーソル切り替え
	[SerializeField] GameObject m_ObjCursorNeutral;
	[SerializeField] GameObject m_ObjCursorCredit;
	[SerializeField] GameObject m_ObjCursorPaseli;

	// カーソル(クレジットとペースリでアニメーションが違うので。。。)
	[SerializeField] Animator m_AnimatorCursorCredit;
	[SerializeField] Animator m_AnimatorCursorPaseli;

	// 認証しなおし(延長プレイ)
	[SerializeField] YesNoSelect m_ReAuthYesNo;
	[SerializeField] Button m_BtnCredit;
	[SerializeField] Button m_BtnPaseli;

	[SerializeField] private GameObject m_SelectStick = null;
	[SerializeField] TMP_Text m_TxtCreditMes = null;
	[SerializeField] TMP_Text m_TxtPaseliMes = null;

	[SerializeField] Image  m_ImgSelectMes = null;
	[SerializeField] Sprite m_SprSelectMesPlay = null;
	[SerializeField] Sprite m_SprSelectMesPay = null;

	[SerializeField] Button m_BtnCancel = null;

	[SerializeField] Animator m_AnimatorLimitedMatching = null;

    #endregion

    /// <summary>
    /// Seconds for the payment-selection countdown; the same value is how long the Paseli success
    /// receipt stays up unless skipped.
    /// </summary>
    private const int DisplayTime = 30;

	/// <summary>
	/// Set only after a flow's final callback has run, so polling it tells a caller that the dialog
	/// has fully finished.
	/// </summary>
	public bool isFinish {get; protected set;}
	/// <summary>
	/// Created in Awake and reused by every countdown in this dialog; each StartTimer call restarts
	/// it, so only one countdown runs at a time.
	/// </summary>
	ChaseGame.Timer.TimerSystem m_Timer = null;
	/// <summary>
	/// Records whether resetTimer is subscribed to the CreditManager events, so a second subscribe
	/// or an unmatched unsubscribe is skipped.
	/// </summary>
	bool m_AttackTimerDelegate = false; 

	/// <summary>
	/// Convenience overload: the returned operator receives both the created dialog and the
	/// check-in result through its two callback receivers.
	/// </summary>
	public static BillingCheckinOperator CreateCheckin(RectTransform parent, string pass, TimerObject to)
	{
		var op = new BillingCheckinOperator();
		CreateCheckin(parent, pass, to, op.m_CallbackOpCreate.Callback, op.m_CallbackOpCheckin.Callback);
		return op;
	}
	/// <summary>
	/// The prefab loads asynchronously. If it fails to load, createCallback gets null and
	/// finishCallback is not called, because only the dialog's check-in coroutine invokes it.
	/// </summary>
	public static void CreateCheckin(RectTransform parent, string pass, TimerObject to, System.Action<BillingDialog> createCallback, System.Action<UJKPlaySession.Result, EA3_EACOIN_ERROR> finishCallback)
	{
		var aop = ContentsAssetLoader.LoadSystemAsset<GameObject>("Entry/billing_dialog.prefab");
		aop.callback.completed += _aop =>
		{
			BillingDialog dialog = null;
			if(aop.resource != null)
			{
				var obj = GameObject.Instantiate(aop.resource);
				
				dialog = obj.GetComponent<BillingDialog>();
				dialog.transform.SetParent(parent, false);
				
				dialog.PaseliCheckin(pass, to, finishCallback);
				
				BillingAssetController.SetComponent(obj, aop);
			}

			CallbackUtil.InvokeSafety(createCallback, dialog);
		};
	}

	public static BillingOperator CreateBilling(RectTransform parentMain, RectTransform parentSub, UJKConsumeType consumeType, TimerObject to)
	{
		BillingOperator op = new BillingOperator();
		CreateBilling(parentMain, parentSub, consumeType, to, op.m_CallbackOpCreate.Callback, op.m_CallbackOpResult.Callback);
		return op;
	}

	public static void CreateBilling(RectTransform parentMain, RectTransform parentSub, UJKConsumeType consumeType, TimerObject to, System.Action<BillingDialog> createCallback, System.Action<BillingResult> resultCallback)
	{
		// In free play no dialog is created: credit is consumed at once, a Success result with
		// Credit type is delivered directly, and createCallback is not invoked.
		if(CreditManager.IsFreePlay())
		{
			// エラーで戻ってくることはないはずなので、結果チェックは省略
			UJKPlaySession.Instance.BeginBilling();
			UJKPlaySession.Instance.ConsumeCredit(consumeType);
			UJKPlaySession.Instance.EndBilling();

			var result = new BillingResult(consumeType);
			result.result = BillingResult.Result.Success;
			result.billingType = BillingType.Credit;

			CallbackUtil.InvokeSafety(resultCallback, result);

			return;
		}

		// As in CreateCheckin, a failed load gives createCallback a null dialog and no result
		// callback follows.
		var aop = ContentsAssetLoader.LoadSystemAsset<GameObject>("Entry/billing_dialog.prefab");
		aop.callback.completed += _aop =>
		{
			BillingDialog dialog = null;
			if(aop.resource != null)
			{
				var obj = GameObject.Instantiate(aop.resource);
				
				dialog = obj.GetComponent<BillingDialog>();
				dialog.transform.SetParent(parentMain, false);
				
				dialog.Billing(consumeType, parentSub, to, resultCallback);
				
				BillingAssetController.SetComponent(obj, aop);
			}
			
			CallbackUtil.InvokeSafety(createCallback, dialog);
		};
	}

	/// <summary>
	/// Shows only the game-over notice; there is no create callback, and finishCallback runs only
	/// if the prefab loads.
	/// </summary>
	public static void CreateGameOverReserveMessage(RectTransform parentMain, UJKConsumeType consumeType, System.Action finishCallback)
	{
		// 人の配置など、完了を待たないとまずいものもあるのに、短い秒数指定で呼ばれているものもあるし、
		// プリロードに頼るわけにはいかなそう……
		var aop = ContentsAssetLoader.LoadSystemAsset<GameObject>("Entry/billing_dialog.prefab");
		aop.callback.completed += _aop =>
		{
			if(aop.resource != null)
			{
				var obj = GameObject.Instantiate(aop.resource);
				
				var dialog = obj.GetComponent<BillingDialog>();
				dialog.transform.SetParent(parentMain, false);
				
				dialog.GameOverReserveMessage(consumeType, finishCallback);
				
				BillingAssetController.SetComponent(obj, aop);
			}
		};
	}

	/// <summary>
	/// Puts the dialog in its starting look before any flow runs: no message or selection panel, a
	/// green window, and both payment buttons showing their Ng images. The shared TimerSystem is
	/// also added here.
	/// </summary>
	void Awake()
	{
		m_ObjLogo.SetActive(false);
		m_ObjTextShouhi.SetActive(false);
		m_ObjPlaySelect.SetActive(false);
		m_ObjCaution.SetActive(false);
		m_ObjTextMessage.SetActive(false);

		m_ObjReauth.SetActive(false);

		m_ObjWindowGray.SetActive(false);
		m_ObjWindowYellow.SetActive(false);
		m_ObjWindowRed.SetActive(false);
		m_ObjWindowGreen.SetActive(true);

		m_ObjCreditButtonNg.SetActive(true);
		m_ObjCreditButtonOk.SetActive(false);

		m_ObjInsertCoin.SetActive(false);
		m_ObjPaseliButtonNg.SetActive(true);
		m_ObjPaseliButtonOk.SetActive(false);

		m_Timer = gameObject.AddComponent<ChaseGame.Timer.TimerSystem>();
	}

	/// <summary>
	/// Removes the coin and service subscriptions first so the CreditManager singleton stops
	/// calling into this destroyed dialog, then drops the button listeners added by CoSelectCursor.
	/// </summary>
	void OnDestroy()
	{
		UnsetTimerResetDelegate();

		m_BtnCredit.onClick.RemoveAllListeners();
		m_BtnPaseli.onClick.RemoveAllListeners();
		m_BtnCancel.onClick.RemoveAllListeners();
	}

	/// <summary>
	/// Coin and service additions restart the countdown, giving the player the full selection time
	/// again after paying in. The flag is set even when no CreditManager instance exists, so
	/// repeated calls do not retry the subscription.
	/// </summary>
	private void SetTimerResetDelegate()
	{
		if (!m_AttackTimerDelegate)
		{
			if (SingletonBehaviour<CreditManager>.Instance != null)
			{
				var instance = SingletonBehaviour<CreditManager>.Instance;
				instance.AddCoinCallback += resetTimer;
				instance.AddServiceCallback += resetTimer;
			}
			m_AttackTimerDelegate = true;
		}
	}
	
	private void UnsetTimerResetDelegate()
	{
		if (m_AttackTimerDelegate)
		{
			if (SingletonBehaviour<CreditManager>.Instance != null)
			{
				var instance = SingletonBehaviour<CreditManager>.Instance;
				instance.AddCoinCallback -= resetTimer;
				instance.AddServiceCallback -= resetTimer;
			}
			m_AttackTimerDelegate = false;
		}
	}

	void PaseliCheckin(string pass, TimerObject to, System.Action<UJKPlaySession.Result, EA3_EACOIN_ERROR> finishCallback)
	{
		StartCoroutine(CoPaseliCheckin(pass, to, finishCallback));
	}

	/// <summary>
	/// Shows a checking message on a yellow window and waits half a second. It then calls
	/// PaseliCheckin and waits for its callback, shows the outcome for up to 10 skippable seconds,
	/// plays the exit animation and calls finishCallback.
	/// </summary>
	IEnumerator CoPaseliCheckin(string pass, TimerObject to, System.Action<UJKPlaySession.Result, EA3_EACOIN_ERROR> finishCallback)
	{
		m_BtnCancel.gameObject.SetActive(false);

		m_ObjTitle.SetActive(false);
		m_ObjLogo.SetActive(true);
		SetMessage("ＰＡＳＥＬＩ確認中。");
		SetWindowYellow();

		yield return new WaitForSeconds(0.5f);

		bool finish = false;
		UJKPlaySession.Result result = UJKPlaySession.Result.Failed;
		EA3_EACOIN_ERROR err = EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE;
		// The session callback only stores its values and raises finish; the coroutine polls
		// finish every frame, so the answer may arrive on any later frame.
		UJKPlaySession.Instance.PaseliCheckin(pass, (_result, _err) => {
			result = _result;
			err = _err;
			finish = true;
		});

		yield return new WaitWhile( () => {
			return finish == false;
		});
		
		// The order of checks matters. Only Success with no error counts as success, and any
		// Failed result shows the red message even if err is maintenance. Maintenance is reported
		// only when the result is not Failed, and any other case keeps the yellow window set at
		// the start.
		if(result == UJKPlaySession.Result.Success && err == EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE)
		{
			HideMessage();
			m_ObjCaution.SetActive(true);
			SetWindowGreen();
		}
		else if(result == UJKPlaySession.Result.Failed)
		{
			SetMessage("ＰＡＳＥＬＩを利用できません。");
			SetWindowRed();
		}
		else if(err == EA3_EACOIN_ERROR.EA3_EACOIN_ERR_MAINTENANCE)
		{
			SetMessage("ＰＡＳＥＬＩを利用できません。ただいまサーバーメンテナンス中です。");
			SetWindowYellow();
		}
		else
		{
			SetMessage("ＰＡＳＥＬＩを利用できません。");
		}

		// The caller's timer display follows m_Timer only during the 10-second wait and is
		// detached before finishCallback; to may be null here.
		to?.SetTimerSystem(m_Timer);

		// 指定時間待機
		yield return CoWaitForSecOrDecide(10, true, to);

		m_AnimatorTitle.SetTrigger("out");
		m_AnimatorWindow.SetTrigger("out");
		yield return AnimatorUtil.CoWaitForAnimation(m_AnimatorWindow);

		yield return null;

		to?.SetTimerSystem(null);

		CallbackUtil.InvokeSafety(finishCallback, result, err);
		isFinish = true;
	}

	void GameOverReserveMessage(UJKConsumeType consumeType, System.Action finishCallback)
	{
		StartCoroutine(CoGameOverReserveMessage(consumeType, finishCallback));
	}

	/// <summary>
	/// Uses the same labels as the billing flow and a yellow window with the reason text from
	/// GetGameOverMessage. After a 5-second wait that input cannot shorten, it plays the exit
	/// animations and calls finishCallback.
	/// </summary>
	IEnumerator CoGameOverReserveMessage(UJKConsumeType consumeType, System.Action finishCallback)
	{
		m_BtnCancel.gameObject.SetActive(false);

		// DressGacha purchases use the pay wording and hide the title; every other consume type
		// uses the play wording.
		if(consumeType == UJKConsumeType.DressGacha || consumeType == UJKConsumeType.DressGacha5)
		{
			m_ObjTitle.SetActive(false);

			m_ImgSelectMes.sprite = m_SprSelectMesPay;
			m_TxtCreditMes.text = "クレジットで支払う";
			m_TxtPaseliMes.text = "ＰＡＳＥＬＩで支払う";
		}
		else
		{
			m_ObjTitle.SetActive(true);

			m_ImgSelectMes.sprite = m_SprSelectMesPlay;
			m_TxtCreditMes.text = "クレジットでプレー";
			m_TxtPaseliMes.text = "ＰＡＳＥＬＩでプレー";
		}

		SetWindowYellow();
		SetMessage(GetGameOverMessage(consumeType));

		yield return CoWaitForSecOrDecide(5, false, null);

		m_AnimatorTitle.SetTrigger("out");
		m_AnimatorWindow.SetTrigger("out");
		m_AnimatorLimitedMatching.SetTrigger("out");

		yield return AnimatorUtil.CoWaitForAnimation(m_AnimatorWindow);
		CallbackUtil.InvokeSafety(finishCallback);
		isFinish = true;
	}

	void Billing(UJKConsumeType consumeType, RectTransform parentSub, TimerObject to, System.Action<BillingResult> resultCallback)
	{
		StartCoroutine(CoBilling(consumeType, parentSub, to, resultCallback));
	}

	/// <summary>
	/// result starts with billingType Invalid and is filled in by whichever branch ends the loop
	/// below; resultCallback runs only after the window's exit animation.
	/// </summary>
	IEnumerator CoBilling(UJKConsumeType consumeType, RectTransform parentSub, TimerObject to, System.Action<BillingResult> resultCallback)
	{
		var result = new BillingResult(consumeType);
		result.billingType = BillingType.Invalid;
		
		m_BtnCancel.gameObject.SetActive(false);

		if(consumeType == UJKConsumeType.DressGacha || consumeType == UJKConsumeType.DressGacha5)
		{
			m_ObjTitle.SetActive(false);

			m_ImgSelectMes.sprite = m_SprSelectMesPay;
			m_TxtCreditMes.text = "クレジットで支払う";
			m_TxtPaseliMes.text = "ＰＡＳＥＬＩで支払う";
		}
		else
		{
			m_ObjTitle.SetActive(true);

			m_ImgSelectMes.sprite = m_SprSelectMesPlay;
			m_TxtCreditMes.text = "クレジットでプレー";
			m_TxtPaseliMes.text = "ＰＡＳＥＬＩでプレー";
		}

		// A reserved game over skips selection entirely: the notice stays up for 5 seconds and
		// GameOver is reported. BeginBilling is never called on this path, so EndBilling is not
		// called either.
		if (GameOverReserve.isReserved)
		{
			SetWindowYellow();
			SetMessage(GetGameOverMessage(consumeType));

			yield return CoWaitForSecOrDecide(5, false, null);

			result.result = BillingResult.Result.GameOver;
			m_AnimatorTitle.SetTrigger("out");
			m_AnimatorWindow.SetTrigger("out");
			m_AnimatorLimitedMatching.SetTrigger("out");

			yield return AnimatorUtil.CoWaitForAnimation(m_AnimatorWindow);
			CallbackUtil.InvokeSafety(resultCallback, result);
			isFinish = true;
			yield break;
		}

		// Only Continue brings in the limited-matching animation, but every exit below triggers
		// its out state.
		if (consumeType == UJKConsumeType.Continue)
		{
			m_AnimatorLimitedMatching.SetTrigger("in");
		}

		int cntRetry = 0;
		// Continue allows one selection round and other types three. Only a Paseli no-credit
		// answer uses up a round; every other outcome breaks out. For example, a Continue with too
		// little Paseli balance leaves the loop with cntRetry 1, equal to maxRetry.
		int maxRetry = (consumeType == UJKConsumeType.Continue ? 1 : 3);
		while(cntRetry < maxRetry)
		{
			// Each round calls BeginBilling inside CoSelectBilling, while EndBilling runs once
			// after the loop. Invalid means the selection timed out or was cancelled, and it is
			// reported as Timeout.
			var op = SelectBilling(consumeType, to);
			yield return op;
			if(op.result == BillingType.Invalid)
			{
				result.result = BillingResult.Result.Timeout;
				break;
			}

			var bt = op.result;

			// 認証済みプレイヤーであれば更新要求を送信しておく
			bool inquireSuccess = false;
			// For a card-entry player the inquiry is tried up to 3 times, waiting 3 seconds after
			// each failure including the last. Three failures take about 9 seconds and leave
			// inquireSuccess false. Without card entry it stays false as well.
			if (UJKPlaySession.Instance.isCardEntry)
			{
				int cmtRetryInquire = 0;
				
				do
				{
					var response = new CallbackReceiver<XrpcBase, CardmngInquireResponse, object>();
					XrpcModuleCardmng.XrpcMethodInquire.Request(
						UJKPlaySession.Instance.cardUid.type,
						UJKPlaySession.Instance.cardUid.uid,
						true,
						response.Callback,
						null
					);
					
					yield return response;
					
					if (response.result1.Status.HasError())
					{
						Debug.Log("cardmng.inquireが失敗したので待機");
						yield return new WaitForSeconds(3.0f);
					}
					else
					{
						inquireSuccess = true;
					}
				} while (!inquireSuccess && ++cmtRetryInquire < 3);
			}
			
			if (bt == BillingType.Credit)
			{
				// Credit does not depend on the inquiry outcome and is charged right away.
				UJKPlaySession.Instance.ConsumeCredit(consumeType);
				result.result = BillingResult.Result.Success;
				result.billingType = BillingType.Credit;
				break;
			}
			else
			{
				// if not card, logical error
				if (!inquireSuccess)
				{
					// Paseli needs a successful inquiry. Without one, through failed retries or no
					// card entry, a busy-line message is shown and the flow ends with PaseliError.
					yield return CoCardMngError();
					result.result = BillingResult.Result.PaseliError;
					break;
				}
				
				// Reauthorisation runs before the charge. Any answer other than NONE (declined,
				// timed out or failed auth) ends the flow with PaseliError and reserves a game
				// over.
				if(UJKPlaySession.Instance.IsPaseliNeedReauth())
				{
					var op2 = PaseliReauth(parentSub, to);
					yield return op2;
					if(op2.result != EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE)
					{
						result.result = BillingResult.Result.PaseliError;
						GameOverReserve.Reserve(2);
						break;
					}
				}

				var op3 = CoConsumePaseli(consumeType);
				yield return op3;

				if(op3.result == EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE)
				{
					result.result = BillingResult.Result.Success;
					result.billingType = BillingType.Paseli;
					break;
				}
				else if(op3.result == EA3_EACOIN_ERROR.EA3_EACOIN_ERR_NO_CREDIT)
				{
					// 残高不足なので選択し直し
					cntRetry++;
					// Too little balance sends the player back to selection, and the next
					// CoSelectBilling calls BeginBilling again.
					continue;	// リトライ
				}
				else
				{
					result.result = BillingResult.Result.PaseliError;
					break;
				}
			}
		}

		// 記述上は上部のループ離脱時に結果が格納されるので、失敗できるのはリトライ回数を使い切って抜けている場合
		if(cntRetry == maxRetry)
		{
			// Every break sets result.result first, so using up all rounds is the only way out of
			// the loop without a result; that case becomes PaseliError.
			result.result = BillingResult.Result.PaseliError;
		}

		// Closes the billing session before the exit animation, whatever the outcome.
		UJKPlaySession.Instance.EndBilling();

		m_AnimatorTitle.SetTrigger("out");
		m_AnimatorWindow.SetTrigger("out");
		m_AnimatorLimitedMatching.SetTrigger("out");
		yield return AnimatorUtil.CoWaitForAnimation(m_AnimatorWindow);
		CallbackUtil.InvokeSafety(resultCallback, result);
		isFinish = true;
	}

	/// <summary>
	/// Returns a receiver the caller yields on; its result is the chosen BillingType, or Invalid on
	/// timeout or cancel.
	/// </summary>
	CallbackReceiver<BillingType> SelectBilling(UJKConsumeType consumeType, TimerObject to)
	{
		var cr = new CallbackReceiver<BillingType>();
		StartCoroutine(CoSelectBilling(consumeType, to, cr.Callback));
		return cr;
	}

	/// <summary>
	/// Opens billing and shows the selection panel with the credit cost and, if the Paseli session
	/// is open, the Paseli price. The coin prompt and cursor coroutines then run side by side until
	/// a choice is made, the player cancels or DisplayTime seconds pass.
	/// </summary>
	IEnumerator CoSelectBilling(UJKConsumeType consumeType, TimerObject to, System.Action<BillingType> callback)
	{
		UJKPlaySession.Instance.BeginBilling();

		m_ObjPlaySelect.SetActive(true);
		HideMessage();
		SetWindowGray();
		CursorNeutral();

		// クレジット
		m_TextCredit.text = UJKPlaySession.GetNeedCredits(consumeType).ToString();

		// paseli
		bool enablePaseli = UJKPlaySession.Instance.isPaseliSessionOpen;

		// With no open Paseli session the Paseli button is hidden and the stick indicator is
		// turned off. CoSelectCursor then receives false, so right-stick moves go to credit.
		if (enablePaseli == false)
		{
			m_ObjPaseliButton.SetActive(false);
			m_SelectStick.GetComponent<Animator>().SetTrigger("off");
		}
		else
		{
			m_TextPaseli.text = UJKPlaySession.Instance.GetPaseliPrice(consumeType).ToString();
			m_ObjPaseliButtonOk.SetActive(true);
			m_ObjPaseliButtonNg.SetActive(false);
			m_SelectStick.GetComponent<Animator>().SetTrigger("on");
		}

		BillingType bt = BillingType.Invalid;
		bool cancel = false;

		Coroutine coIc = StartCoroutine(CoInsertCoin(consumeType));
		// The cursor coroutine reports a choice through bt and a cancel through the flag; the
		// WaitWhile below reads both locals every frame.
		Coroutine coSc = StartCoroutine(CoSelectCursor(consumeType, enablePaseli, (_bt) => {
			bt = _bt;
		}, ()=> {
			cancel = true;
		}));

		// The caller's timer display shows m_Timer for the selection countdown and is detached
		// after the wait ends.
		to.SetTimerSystem(m_Timer);

		// クレジットウィンドウに来た時のサウンドワールド再生
		to.PlayCountSfx();

		// タイマー開始
		m_Timer.StartTimer(DisplayTime);

		// 選択中リセットを設定
		SetTimerResetDelegate();

		yield return new WaitWhile( () => {
			// Timeout or cancel stops the cursor coroutine before it can report a late choice, so
			// bt stays Invalid; otherwise the wait lasts until bt is set.
			if(m_Timer.IsFinish | cancel)
			{
				if(coSc != null)
				{
					StopCoroutine(coSc);
					coSc = null;
				}
				return false;
			}

			return bt == BillingType.Invalid;
		});

		// Unsubscribing here means a coin inserted after the choice no longer restarts the
		// countdown.
		UnsetTimerResetDelegate();

		m_Timer.ResumeTimer();
		yield return null;

		to.SetTimerSystem(null);

		// Stopping the coin prompt leaves its objects as they were on that frame.
		if(coIc != null)
		{
			StopCoroutine(coIc);
		}

		if(coSc != null)
		{
			StopCoroutine(coSc);
		}

		// The callback runs in every case, with Invalid after a timeout or cancel.
		CallbackUtil.InvokeSafety(callback, bt);
	}

	/// <summary>
	/// タイマーリセット処理を挿入する関数
	/// 
	/// </summary>
	/// <param name="index">SLOT番号</param>
	/// <param name="coinCount">挿入コイン</param>
	private void resetTimer(CreditManager.SlotIndex index, int coinCount)
	{
		// Runs on each coin insertion through the CreditManager callback; the slot and count are
		// ignored and the countdown simply restarts.
		m_Timer?.ResetTimer();
	}

	/// <summary>
	/// タイマーリセット処理を挿入する関数
	/// </summary>
	private void resetTimer(int coinCount)
	{
		m_Timer?.ResetTimer();
	}

	/// <summary>
	/// Shown when a Paseli choice cannot go on because the card inquiry did not succeed; the red
	/// window stays up for 3 seconds or until a skip input.
	/// </summary>
	IEnumerator CoCardMngError()
	{
		m_ObjPlaySelect.SetActive(false);
		SetWindowRed();
		SetMessage("ただいま回線が混雑しています。");
		UJKAudio.PlaySfx("SFX_SYS_PASELI_ERROR");
		yield return CoWaitForSecOrDecide(3, true);
	}

	/// <summary>
	/// Returns a receiver that yields until the charge coroutine reports its EA3_EACOIN_ERROR
	/// status.
	/// </summary>
	CallbackReceiver<EA3_EACOIN_ERROR> CoConsumePaseli(UJKConsumeType type)
	{
		var cr = new CallbackReceiver<EA3_EACOIN_ERROR>();
		StartCoroutine(CoConsumePaseli(type, cr.Callback));
		return cr;
	}

	/// <summary>
	/// Charges Paseli through the session and shows a receipt or an error; the status passed to the
	/// callback is op.result.status whatever branch ran.
	/// </summary>
	IEnumerator CoConsumePaseli(UJKConsumeType type, System.Action<EA3_EACOIN_ERROR> callback)
	{
		m_ObjPlaySelect.SetActive(false);

		SetWindowGray();
		SetMessage("PASELI確認中。");

		var op = UJKPlaySession.Instance.ConsumePaseli(type);
		yield return op;

		if(op.result.result == UJKPlaySession.Result.Success)
		{
			SetWindowGreen();
			// Price and balance are right-aligned to six characters before widening; a price of
			// 500, for example, becomes three spaces then 500, so the two columns line up.
			SetMessage("ＰＡＳＥＬＩを使用しました。\n<size=80%>\n使用   " + CGPUtility.ReplaceToWideString(string.Format("{0,6}", op.result.price)) + "円\n残高   " + CGPUtility.ReplaceToWideString(string.Format("{0,6}", op.result.balance)) + "円</size>");
			UJKAudio.PlaySfx("SFX_SYS_PASELI_OK");
			yield return CoWaitForSecOrDecide(DisplayTime, true, null);

			// A successful charge that carries an over-limit flag adds a 5-second notice with the
			// last limit amount, and this notice cannot be skipped.
			if(op.result.consumeExcess != EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE)
			{
				var notch = UJKPlaySession.Instance.GetPaseliLastNotch();
				SetWindowYellow();
				SetMessage(CGPUtility.ReplaceToWideNumber(notch, "D") + "円を超えましたので、次回継続プレーはできなくなります。");
				yield return CoWaitForSecOrDecide(5, false, null);
			}
		}
		else
		{
			// Each failure status maps to a window colour and a message; only NO_CREDIT shows the
			// remaining balance, and all of them play the error sound before a skippable 3-second
			// wait.
			switch(op.result.status)
			{
				case EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_FAILED:
				case EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_PARAMETER:
				case EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_EA_MAINT:
				case EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_OTHER_GAME:
				case EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_OTHER:
					SetWindowRed();
					SetMessage("ＰＡＳＥＬＩの確認に失敗しました。\n<size=80%>\n使用   ------円\n残高   ------円\n</size>");
					UJKAudio.PlaySfx("SFX_SYS_PASELI_ERROR");
					break;

				case EA3_EACOIN_ERROR.EA3_EACOIN_ERR_MAINTENANCE:
					SetWindowYellow();
					SetMessage("ＰＡＳＥＬＩを使用できません、\nただいまサーバーメンテナンス中です。\n<size=80%>\n使用   ------円\n残高   ------円\n</size>");
					UJKAudio.PlaySfx("SFX_SYS_PASELI_ERROR");
					break;
				
				case EA3_EACOIN_ERROR.EA3_EACOIN_ERR_NO_CREDIT:
					SetWindowRed();
					SetMessage("残高が不足しています。\n<size=80%>\n使用   ------円\n残高   " + CGPUtility.ReplaceToWideString(string.Format("{0,6}", op.result.balance)) + "円\n</size>");
					UJKAudio.PlaySfx("SFX_SYS_PASELI_ERROR");
					break;
				default:
					SetWindowRed();
					SetMessage("ＰＡＳＥＬＩを使用できません。\n<size=80%>\n使用   ------円\n残高   ------円\n</size>");
					UJKAudio.PlaySfx("SFX_SYS_PASELI_ERROR");
					break;
			}
		
			yield return CoWaitForSecOrDecide(3, true, null);
		}

		CallbackUtil.InvokeSafety(callback, op.result.status);
	}

	/// <summary>
	/// Returns a receiver yielding NONE when the player agrees and authentication completes. It
	/// yields TIMEOUT when the yes/no prompt ends without Yes and ERR_AUTH when authentication does
	/// not complete.
	/// </summary>
	CallbackReceiver<EA3_EACOIN_ERROR> PaseliReauth(RectTransform parentSub, TimerObject to)
	{
		var cr = new CallbackReceiver<EA3_EACOIN_ERROR>();
		StartCoroutine(CoPaseliReauth(parentSub, to, cr.Callback));
		return cr;
	}

	IEnumerator CoPaseliReauth(RectTransform parentSub, TimerObject to, System.Action<EA3_EACOIN_ERROR> callback)
	{
		m_ObjPlaySelect.SetActive(false);
		HideMessage();

		// ダイアログ表示
		{
			SetWindowYellow();
			m_ObjReauth.SetActive(true);

			// 延長するか聞くやつ
			var text = m_ObjReauth.transform.Find("text").GetComponent<TMP_Text>();
			text.text = "ＰＡＳＥＬＩの使用が" + UJKPlaySession.Instance.GetPaseliLastNotch() + "円を超えました。\n"
					  + "ゲームを継続しますか？";

			// ちらつき防止
			yield return new WaitForSeconds(0.5f);

			// The yes/no prompt gets a 10-second countdown and is aborted when it expires; any
			// answer but Yes, including an abort, returns TIMEOUT without authenticating.
			var op = m_ReAuthYesNo.StartSelect(YesNoSelect.CallbackTiming.SelectAfter, YesNoSelect.Mode.NoCursorPosition);
			
			// タイマー設定
			to.SetTimerSystem(m_Timer);
			m_Timer.StartTimer(10);

			yield return new WaitWhile( () => {
				if(m_Timer.IsFinish)
				{
					m_ReAuthYesNo.Abort();
				}

				return !op.isFinish;
			});
			yield return op;
			yield return null;

			to.SetTimerSystem(null);

			m_ObjReauth.SetActive(false);

			if(op.result != YesNoSelect.Result.Yes)
			{
				CallbackUtil.InvokeSafety(callback, EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_TIMEOUT);
				yield break;
			}
		}

		SetWindowGray();

		// dialog を親オブジェクト全域に出現させるための処理です
		AuthDialogCreator.Create(AuthDialogCreator.DialogAuthType.AUTH_PASELI, transform.parent, parentSub);
		// The auth dialog is created over this dialog's parent and fetched once it exists; it
		// shares m_Timer, so its countdown drives the same caller timer display.
		yield return AuthDialogCreator.CoWaitSettingAuthDialogComponet();
		AuthDialog authDialog = AuthDialogCreator.AuthDialogComponent;

		authDialog.SetTimerSystem(m_Timer);
		to.SetTimerSystem(m_Timer);

		// Polls every frame until the auth dialog leaves PROCESSING; only COMPLETE counts as
		// success, and any other status becomes ERR_AUTH.
		yield return new WaitWhile( () => {
			return authDialog.DialogStatus == AuthDialog.Status.PROCESSING;
		});
		
		yield return null;
	
		to.SetTimerSystem(null);
		
		EA3_EACOIN_ERROR result = (authDialog.DialogStatus == AuthDialog.Status.COMPLETE) ? EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE : EA3_EACOIN_ERROR.EA3_EACOIN_ERR_AUTH;
		
		// The auth dialog is destroyed here whatever its result.
		Destroy(authDialog.gameObject);

		if(result != EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE)
		{
			SetWindowRed();
			SetMessage("ＰＡＳＥＬＩを利用できません。");
			yield return CoWaitForSecOrDecide(3, true, null);
		}
		
		CallbackUtil.InvokeSafety(callback, result);
	}

	/// <summary>
	/// Polls the missing coin count every frame. If coins are missing at the start, the credit
	/// button is made non-interactive and the prompt shows the count, re-enabling the button when
	/// it reaches 0. With 2 missing, the prompt counts 2, then 1, and the button enables on the
	/// frame it hits 0.
	/// </summary>
	private IEnumerator CoInsertCoin(UJKConsumeType consumeType)
	{
		int remain = UJKPlaySession.CalcRemainCoin(consumeType);

		if(remain > 0)
		{
			m_ObjCreditButtonNg.SetActive(true);
			m_ObjCreditButtonOk.SetActive(false);
			m_ObjInsertCoin.SetActive(true);
			m_BtnCredit.interactable = false;
		}

		while(true)
		{
			remain = UJKPlaySession.CalcRemainCoin(consumeType);
			if(remain == 0)
			{
				break;
			}

			m_TextCoin.text = CGPUtility.ReplaceToWideString("あと" + remain.ToString() + "コイン");

			yield return null;
		}

		m_ObjCreditButtonNg.SetActive(false);
		m_ObjCreditButtonOk.SetActive(true);
		m_ObjInsertCoin.SetActive(false);
		m_BtnCredit.interactable = true;
	}

	/// <summary>
	/// Takes input from the on-screen buttons, the stick and the decide input, and ends on a
	/// confirmed choice or a cancel. After any cursor exit animation, a cancel calls
	/// onCancelCallback and then onFinishCallback with Invalid; otherwise onFinishCallback gets the
	/// chosen type.
	/// </summary>
	IEnumerator CoSelectCursor(UJKConsumeType consumeType, bool enablePaseli, System.Action<BillingType> onFinishCallback, System.Action onCancelCallback)
	{
		BillingType bt = BillingType.Invalid;
		BillingType btSelBtn = BillingType.Invalid;
		bool cancel = false;

		bool _enablePaseli = enablePaseli;
		// Reset on each round because a confirmed choice leaves both buttons non-interactive; the
		// credit button's state is left to CoInsertCoin.
		m_BtnPaseli.interactable = true;	// ペースリが生きてるなら最初は押下可能に戻す

		// Listeners are cleared first because this coroutine runs once per selection round;
		// without this each retry would stack another set of handlers.
		m_BtnCredit.onClick.RemoveAllListeners();
		m_BtnPaseli.onClick.RemoveAllListeners();
		m_BtnCancel.onClick.RemoveAllListeners();

		// A press only records btSelBtn and locks the buttons, and the loop below picks it up on
		// its next frame. The cursor moves only if it has already left neutral.
		m_BtnCredit.onClick.AddListener(() => {
			if(IsCursorNeutral() == false)
			{
				CursorCredit(_enablePaseli);
			}
			btSelBtn = BillingType.Credit;

			m_BtnCredit.interactable = false;
			m_BtnPaseli.interactable = false;
			m_BtnCancel.gameObject.SetActive(false);
		});

		m_BtnPaseli.onClick.AddListener(() => {
			if(IsCursorNeutral() == false)
			{
				CursorPaseli();
			}
			btSelBtn = BillingType.Paseli;

			m_BtnCredit.interactable = false;
			m_BtnPaseli.interactable = false;
			m_BtnCancel.gameObject.SetActive(false);
		});

		m_BtnCancel.onClick.AddListener(() => {
			UJKAudio.PlaySfx("SFX_SYS_CANCEL1");
			cancel = true;
		});

		m_BtnCancel.gameObject.SetActive(true);

		// 選択中の支払い方法が決定可能な間、スペシャルボタンを点灯
		IEnumerator CoSpecialButtonLamp()
		{
			// The lamp is lit only while the pointed-at method can be confirmed: credit with no
			// coins missing, or Paseli. The output is written only when that state changes.
			bool onPrev = false;
			while(true)
			{
				bool on = false;
				if(bt == BillingType.Credit)
				{
					on = UJKPlaySession.CalcRemainCoin(consumeType) == 0;
				}
				else if(bt == BillingType.Paseli)
				{
					on = true;
				}

				if(onPrev != on)
				{
					UJKIO.SetBoolean(BooleanOutputType.SpecialButtonLamp, on);
					onPrev = on;
				}

				yield return null;
			}
		}

		Coroutine coSpecialLamp = StartCoroutine(CoSpecialButtonLamp());

		// Each frame a button press wins over stick input. The right stick goes to Paseli when
		// enabled and otherwise to credit, while the left stick always goes to credit. The decide
		// input confirms only after the cursor has moved, and credit also needs IsBillableCredit.
		while(true)
		{
			if(btSelBtn != BillingType.Invalid)
			{
				UJKAudio.PlaySfx("SFX_SYS_INPUT1");
				bt = btSelBtn;
				break;
			}
			else
			{
				if(UJKIO.IsTrigger(BooleanInputType.StickClickPX))
				{
					if(enablePaseli)
					{
						CursorPaseli();

						if(bt != BillingType.Paseli)
						{
							UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
						}

						bt = BillingType.Paseli;
					}
					else
					{
						CursorCredit(_enablePaseli);

						if(bt != BillingType.Credit)
						{
							UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
						}

						bt = BillingType.Credit;
					}
				}
				else if(UJKIO.IsTrigger(BooleanInputType.StickClickMX))
				{
					CursorCredit(_enablePaseli);
					
					if(bt != BillingType.Credit)
					{
						UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
					}

					bt = BillingType.Credit;
				}
				else if(cancel)
				{
					break;
				}
				else if(bt != BillingType.Invalid && UJKIO.IsDecideTrigger())
				{
					if(bt == BillingType.Credit && UJKPlaySession.IsBillableCredit(consumeType))
					{
						UJKAudio.PlaySfx("SFX_SYS_INPUT1");
						btSelBtn = BillingType.Credit;
						m_BtnCredit.interactable = false;
						m_BtnPaseli.interactable = false;
						m_BtnCancel.gameObject.SetActive(false);
						break;
					}
					if(bt == BillingType.Paseli)
					{
						UJKAudio.PlaySfx("SFX_SYS_INPUT1");
						btSelBtn = BillingType.Paseli;
						m_BtnCredit.interactable = false;
						m_BtnPaseli.interactable = false;
						m_BtnCancel.gameObject.SetActive(false);
						break;
					}
				}
			}

			yield return null;
		}

		// The lamp coroutine is stopped before the lamp is forced off, so it cannot switch it back
		// on.
		StopCoroutine(coSpecialLamp);

		UJKIO.SetBoolean(BooleanOutputType.SpecialButtonLamp, false);

		// The exit animation plays only if the cursor left neutral, so a button press made from
		// neutral ends without one.
		if(IsCursorNeutral() == false)
		{
			if(bt == BillingType.Credit)
			{
				yield return AnimatorUtil.CoTriggerAndWaitForAnimation(m_AnimatorCursorCredit, "out");
			}
			else if(bt == BillingType.Paseli)
			{
				yield return AnimatorUtil.CoTriggerAndWaitForAnimation(m_AnimatorCursorPaseli, "out");
			}
			else
			{
				Debug.Assert(false);
			}
		}

		UJKIO.SetBoolean(BooleanOutputType.SpecialButtonLamp, false);

		if(cancel)
		{
			CallbackUtil.InvokeSafety(onCancelCallback);
			bt = BillingType.Invalid;
		}
		
		CallbackUtil.InvokeSafety(onFinishCallback, bt);
	}

	/// <summary>
	/// Replaces the message text and makes sure it is shown; the text component is looked up on
	/// every call.
	/// </summary>
	void SetMessage(string message)
	{
		m_ObjTextMessage.GetComponent<TMP_Text>().text = message;
		if(m_ObjTextMessage.activeSelf == false)
		{
			m_ObjTextMessage.SetActive(true);
		}
	}

	void HideMessage()
	{
		m_ObjTextMessage.SetActive(false);
	}

	/// <summary>
	/// Each window helper activates exactly one of the four coloured windows and hides the other
	/// three.
	/// </summary>
	void SetWindowGreen()
	{
		m_ObjWindowGray.SetActive(false);
		m_ObjWindowYellow.SetActive(false);
		m_ObjWindowRed.SetActive(false);
		m_ObjWindowGreen.SetActive(true);
	}

	void SetWindowYellow()
	{
		m_ObjWindowGray.SetActive(false);
		m_ObjWindowYellow.SetActive(true);
		m_ObjWindowRed.SetActive(false);
		m_ObjWindowGreen.SetActive(false);
	}

	void SetWindowRed()
	{
		m_ObjWindowGray.SetActive(false);
		m_ObjWindowYellow.SetActive(false);
		m_ObjWindowRed.SetActive(true);
		m_ObjWindowGreen.SetActive(false);
	}

	void SetWindowGray()
	{
		m_ObjWindowGray.SetActive(true);
		m_ObjWindowYellow.SetActive(false);
		m_ObjWindowRed.SetActive(false);
		m_ObjWindowGreen.SetActive(false);
	}

	// 遷移について
	// クレジット→NEUTRAL
	//			→Paseli
	// PASELI→NEUTRAL
	//		→Credit
	// NEUTRAL→Credit
	//		→Paseli

	void CursorNeutral()
	{
		// Each cursor helper shows exactly one of the three cursor objects.
		m_ObjCursorNeutral.SetActive(true);
		m_ObjCursorCredit.SetActive(false);
		m_ObjCursorPaseli.SetActive(false);
	}

	// Neutral と Paseli への移行
	void CursorCredit(bool enablePaseli)
	{
		m_ObjCursorNeutral.SetActive(false);
		m_ObjCursorCredit.SetActive(true);
		m_ObjCursorPaseli.SetActive(false);
	}

	// Neutral と Credit への移行
	void CursorPaseli()
	{
		m_ObjCursorNeutral.SetActive(false);
		m_ObjCursorCredit.SetActive(false);
		m_ObjCursorPaseli.SetActive(true);
	}

	/// <summary>
	/// Neutral means no payment method has been pointed at yet; CoSelectCursor uses this to decide
	/// whether a button press moves the cursor and whether an exit animation plays.
	/// </summary>
	bool IsCursorNeutral()
	{
		return m_ObjCursorNeutral.activeSelf;
	}

	/// <summary>
	/// Waits until m_Timer reports finished after sec seconds, or, if there is no timer, until
	/// summed frame time passes sec. With enableSkip, a decide input, an ended sub-screen touch or
	/// a left mouse click ends it early. The special-button lamp stays lit for the whole wait.
	/// </summary>
	IEnumerator CoWaitForSecOrDecide(int sec, bool enableSkip, TimerObject to = null)
	{
		float time = 0;

		m_Timer?.StartTimer(sec);
		UJKIO.SetBoolean(BooleanOutputType.SpecialButtonLamp, true);
		yield return null;
		
		yield return new WaitWhile( () => {
			time += Time.deltaTime;
			
			if(m_Timer != null && m_Timer.IsFinish)
			{
				return false;
			}

			if(m_Timer == null && time > sec)
			{
				return false;
			}

			if(enableSkip && UJKIO.IsDecideTrigger())
			{
				UJKAudio.PlaySfx("SFX_SYS_INPUT1");
				return false;
			}

			if(enableSkip)
			{
				if(SubTouchSystem.touches.Any(c => c.phase == SubTouchSystem.TouchPhase.Ended))
				{
					UJKAudio.PlaySfx("SFX_SYS_INPUT1");
					return false;
				}

				if(Input.GetMouseButtonDown(0))
				{
					UJKAudio.PlaySfx("SFX_SYS_INPUT1");
					return false;
				}
			}

			return true;
		});

		UJKIO.SetBoolean(BooleanOutputType.SpecialButtonLamp, false);
	}

	/// <summary>
	/// The reserved reason picks the text. An over-limit reason includes the last Paseli limit, a
	/// closed shop depends on the close phase at the current clock time, and anything else gets
	/// generic wording. Continue and other types get different wording in the over-limit and
	/// default cases.
	/// </summary>
	string GetGameOverMessage(UJKConsumeType consumeType)
	{
		switch(GameOverReserve.reason)
		{
			case GameOverReserve.Reason.OVER_PASELI_NOTCH:
			{
				var notch = UJKPlaySession.Instance.GetPaseliLastNotch();
				if(consumeType == UJKConsumeType.Continue)
				{
					return "ＰＡＳＥＬＩの使用が" + CGPUtility.ReplaceToWideNumber(notch, "D") + "円を超えましたので、ゲームを終了します。";
				}
				else
				{
					return "ＰＡＳＥＬＩの使用が" + CGPUtility.ReplaceToWideNumber(notch, "D") + "円を超えましたので、追加料金の発生するメニューは選択いただけません。";
				}
			}

			case GameOverReserve.Reason.IS_SHOP_CLOSED:
			{
				// Only Enforce gets the closing-soon wording; Final and any other phase use the
				// closed-for-today text.
				var phase = CabinetManager.Game.GetShopClosePhase(CabinetManager.Clock.GetTime());
				switch(phase)
				{
				case GameSettings.ShopClosePhase.Enforce:
					return "まもなく閉店となりますので運営を終了いたしました。";
				case GameSettings.ShopClosePhase.Final:
				default:
					return "本日は閉店いたしました。\nご来店ありがとうございました。";
				}
			}

			default:
			{
				if(consumeType == UJKConsumeType.Continue)
				{
					return "ゲームを終了します。";
				}
				else
				{
					return "追加料金の発生するメニューは選択いただけません。";
				}
			}
		}
	}
}
