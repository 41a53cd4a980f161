// Credits, the play session and billing: coins through the I/O layer, the billing dialog, the e-money stand-in (unpaid) and the PIN re-auth.
using System.Linq;
using ChaseGame.Auth;
using ChaseGame.Entry.NumberPad;
using ChaseGame.Timer;
using CYNEBEX;
using UnityEngine;
using Xunit;
using EA3_EACOIN_ERROR = CYNEBEX.AvsEa3CoinTypes.EA3_EACOIN_ERROR;

public class CreditTests
{
	const string Card = "E004010000000001", RefId = "REF0001", Pin = "1234";

	/// <summary>Boots from the start and stays behind the licence check (error 1501), as the program joins credits there.</summary>
	static System.Collections.Generic.List<string> BootBehindLicence(string folder = null)
	{
		GameOverReserve.Clear();
		XrpcGameServer.Reset();
		var log = Run.BootIn(folder ?? Run.NewFolder());
		// The mode is static: wait for this boot's own switch to the error screen.
		Assert.True(Engine.RunUntil(() => log.Has("Diagnostic -> Error") && !AcFrameRoot.IsModeChanging, 900));
		return log;
	}

	static int Credit => CreditManager.Instance.GetCredit(CreditManager.SlotIndex.Slot1).credit;

	static void Coin(int n)
	{
		for (int i = 0; i < n; i++) { Engine.PressKey(KeyCode.F3); Engine.RunFrames(2); }
	}

	static void Press(KeyCode key) { Engine.PressKey(key); Engine.RunFrames(2); }

	static (RectTransform main, RectTransform sub, TimerObject to) Parents()
	{
		var main = (RectTransform)new GameObject("Canvas", typeof(RectTransform)).transform;
		var sub = (RectTransform)new GameObject("SubCanvas", typeof(RectTransform)).transform;
		var go = new GameObject("Timer");
		go.SetActive(false);
		var to = go.AddComponent<TimerObject>();
		to.SetSpriteNumberRenderer(go.AddComponent<ChaseGame.SpriteNumberRenderer>());
		go.SetActive(true);
		return (main, sub, to);
	}

	static string Message(BillingDialog d) => d.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true).First(t => t.name == "TextMessage").text;

	[Fact]
	public void CoinsPayTheBillingDialogByCreditAndPaseliRefuses()
	{
		var log = BootBehindLicence();
		Assert.Equal(0, Credit);
		Coin(1);
		Assert.Equal(1, Credit);
		Assert.True(log.Has("AcPosev.Report /coin/slot1 1"));

		var (main, sub, to) = Parents();
		var op = BillingDialog.CreateBilling(main, sub, UJKConsumeType.Play, to);
		Assert.True(Engine.RunUntil(() => op.dialog != null, 60));
		Engine.RunFrames(3);
		Press(KeyCode.LeftArrow);   // stick left: credit
		Press(KeyCode.C);           // decide
		Assert.True(Engine.RunUntil(() => op.m_CallbackOpResult.isFinish, 600));
		Assert.Equal(BillingResult.Result.Success, op.result.result);
		Assert.Equal(BillingType.Credit, op.result.billingType);
		Assert.Equal(0, Credit);
		Assert.True(log.Has("AcPosev.Report /coin/start 1"));
		op.Destroy();

		// A card with e-money: the account the test opens holds nothing, so PASELI refuses the payment.
		XrpcGameServer.RegisterCard(Card, RefId, Pin);
		AvsEa3Coin.SetBalanceForTest(0);
		var card = new CardUid(AvsTypes.CardType.FELICA, Card);
		UJKPlaySession.Startup(card);
		UJKPlaySession.Instance.SetEntryResult(card, true, true, RefId, RefId, false);
		var check = BillingDialog.CreateCheckin(main, Pin, to);
		Assert.True(Engine.RunUntil(() => check.m_CallbackOpCheckin.isFinish, 900));
		Assert.True(check.isChekinSuccess);
		Assert.True(UJKPlaySession.Instance.isPaseliSessionOpen);
		check.Destroy();

		op = BillingDialog.CreateBilling(main, sub, UJKConsumeType.Play, to);
		Assert.True(Engine.RunUntil(() => op.dialog != null, 60));
		Engine.RunFrames(3);
		Assert.True(UJKPlaySession.Instance.isPaseliSessionOpen, "open");
		Assert.Equal("100", op.dialog.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true).First(t => t.name == "TextPaseli").text);
		Press(KeyCode.RightArrow);  // stick right: PASELI
		Press(KeyCode.C);
		Assert.True(Engine.RunUntil(() => Message(op.dialog).StartsWith("ＰＡＳＥＬＩを使用できません。"), 600));
		Assert.True(Engine.RunUntil(() => op.m_CallbackOpResult.isFinish, 600));
		Assert.Equal(BillingResult.Result.PaseliError, op.result.result);
		Assert.Equal(BillingType.Invalid, op.result.billingType);
		Assert.False(UJKPlaySession.Instance.isPaseliSessionOpen);   // refused: checked out at once
		Assert.Equal(0, UJKPlaySession.Instance.consumePaseliPrice);
		Assert.False(log.Has("playSfx error"), string.Join("\n", log.Where(l => l.Contains("playSfx error")).Distinct()));	// the dialog's, PASELI's and the timer's sounds play
	}

	[Fact]
	public void FreePlayConsumesNoCreditAndOpensNoDialog()
	{
		var log = BootBehindLicence();
		Coin(1);
		var coin = TestModeSkeleton.CabinetManager.Coin.Data;
		coin.FreePlay = TestModeSkeleton.CabinetDef.CoinOptionsDef.FreePlay.On;
		try
		{
			var (main, sub, to) = Parents();
			var op = BillingDialog.CreateBilling(main, sub, UJKConsumeType.Play, to);
			Assert.True(op.m_CallbackOpResult.isFinish);   // at once, without loading the dialog
			Assert.Null(op.dialog);
			Assert.Equal(BillingResult.Result.Success, op.result.result);
			Assert.Equal(1, Credit);
			Assert.True(log.Has("AcPosev.Report /coin/sfree 1"));
			Coin(1);
			Assert.Equal(1, Credit);   // coins add no credit in free play
		}
		finally { coin.FreePlay = TestModeSkeleton.CabinetDef.CoinOptionsDef.FreePlay.Off; }
	}

	[Fact]
	public void ServiceInTheGameGivesACreditThatTheServiceButtonLogCounts()
	{
		var log = BootBehindLicence();
		var history = TestModeSkeleton.CabinetManager.ServiceButtonLog.GetOneDataHistory().Count;
		Press(KeyCode.F2);
		Assert.Equal(0, Credit);   // only in the game
		try
		{
			typeof(AcFrameDiagnostic).GetProperty("diagnosticFinish").SetValue(null, true);
			AcError.Clear();
			AcFrameRoot.ChangeMode(AcSceneMode.Initial);
			AcFrameRoot.ChangeMainMode();
			Assert.True(Engine.RunUntil(() => AcFrameRoot.sceneMode == AcSceneMode.Game && !AcFrameRoot.IsModeChanging, 300));
			Press(KeyCode.F2);
			Assert.Equal(1, Credit);
			Assert.True(log.Has("AcPosev.Report /coin/service"));
			Assert.Equal(history + 1, TestModeSkeleton.CabinetManager.ServiceButtonLog.GetOneDataHistory().Count);
			Assert.True(Engine.RunUntil(() => System.IO.File.Exists(System.IO.Path.Combine(Engine.RunFolder, "dev/nvram/cb_servicebuttonlog.xml")), 120));
		}
		finally { typeof(AcFrameDiagnostic).GetProperty("diagnosticFinish").SetValue(null, false); }
	}

	[Fact]
	public void CreditsSurviveARestartThroughTheCreditSave()
	{
		var folder = Run.NewFolder();
		BootBehindLicence(folder);
		Assert.False(Object.FindObjectOfType<UJKCreditSave>().Load());   // as BootItemCredit does at boot: nothing saved yet
		Coin(2);
		Engine.RunFrames(2);
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(folder, "dev/nvram/credit.json")));

		BootBehindLicence(folder);
		Coin(1);   // a coin before the save is loaded does not overwrite it
		Engine.RunFrames(2);
		Assert.True(Object.FindObjectOfType<UJKCreditSave>().Load());
		Assert.Equal(2, Credit);
	}

	static void EnterPin(AuthDialog dialog, string pin)
	{
		var plates = dialog.GetComponentsInChildren<NumberPlate>(true);
		foreach (var c in pin) { plates.First(p => p.GetLabel() == (NumberPlateLabel)(c - '0')).OnButtonPressed(); Engine.RunFrames(1); }
	}

	static AuthDialog OpenAuth(AuthDialogCreator.DialogAuthType type, RectTransform main, RectTransform sub)
	{
		AuthDialogCreator.Create(type, main, sub);
		var dialog = AuthDialogCreator.AuthDialogComponent;
		Assert.NotNull(dialog);
		dialog.SetTimerSystem(new GameObject("AuthTimer").AddComponent<TimerSystem>());
		Engine.RunFrames(2);
		return dialog;
	}

	[Fact]
	public void ThreeWrongPinsEndTheReauth()
	{
		var log = BootBehindLicence();
		XrpcGameServer.RegisterCard(Card, RefId, Pin);
		AvsEa3Coin.SetBalanceForTest(500);
		var card = new CardUid(AvsTypes.CardType.FELICA, Card);
		UJKPlaySession.Startup(card);
		UJKPlaySession.Instance.SetEntryResult(card, true, true, RefId, RefId, false);
		var (main, sub, to) = Parents();
		var check = BillingDialog.CreateCheckin(main, Pin, to);
		Assert.True(Engine.RunUntil(() => check.m_CallbackOpCheckin.isFinish, 900));
		Assert.True(check.isChekinSuccess);

		// E-money re-auth: a wrong PIN is -6 and may be tried again; the third checks out and reserves game over (2).
		UJKPlaySession.Instance.BeginBilling();
		var auth = OpenAuth(AuthDialogCreator.DialogAuthType.AUTH_PASELI, main, sub);
		for (int i = 0; i < 3; i++)
		{
			EnterPin(auth, "9999");
			Engine.RunFrames(3);
			Assert.Equal(-6, auth.ErrorCode);
		}
		Assert.True(Engine.RunUntil(() => auth.DialogStatus != AuthDialog.Status.PROCESSING, 600));
		Assert.Equal(AuthDialog.Status.ERROR_AUTH, auth.DialogStatus);
		Assert.True(GameOverReserve.isReserved);
		Assert.Equal(2u, (uint)GameOverReserve.reason);
		Assert.False(UJKPlaySession.Instance.isPaseliSessionOpen);
		UJKPlaySession.Instance.EndBilling();
		Object.Destroy(auth.gameObject);

		// Card PIN: the server answers 116 to a wrong PIN; the third ends the dialog as an auth error, the right PIN completes it.
		auth = OpenAuth(AuthDialogCreator.DialogAuthType.AUTH_CARD, main, sub);
		for (int i = 0; i < 3; i++)
		{
			EnterPin(auth, "9999");
			Assert.True(Engine.RunUntil(() => auth.StatusCode == 116 && auth.GetComponentInChildren<NumberPad>().GetDigitInputted == 0 || auth.DialogStatus != AuthDialog.Status.PROCESSING, 1800));
		}
		Assert.True(Engine.RunUntil(() => auth.DialogStatus != AuthDialog.Status.PROCESSING, 900));
		Assert.Equal(AuthDialog.Status.ERROR_AUTH, auth.DialogStatus);
		Object.Destroy(auth.gameObject);

		auth = OpenAuth(AuthDialogCreator.DialogAuthType.AUTH_CARD, main, sub);
		EnterPin(auth, Pin);
		Assert.True(Engine.RunUntil(() => auth.DialogStatus != AuthDialog.Status.PROCESSING, 900));
		Assert.Equal(AuthDialog.Status.COMPLETE, auth.DialogStatus);
		Assert.Equal(Pin, auth.CardPass);
		Assert.False(log.Has("playSfx error"));	// the PIN pad's and the card prompt's sounds play
	}
}
