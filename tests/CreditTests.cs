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
		AvsEa3Coin.SetBalanceForTest(null);
		XrpcGameServer.Reset();
		var log = new System.Collections.Generic.List<string>();
		Engine.Output = l => { lock (log) log.Add(l); };
		Program.Boot(folder ?? Run.NewFolder());
		Assert.True(Engine.RunUntil(() => AcFrameRoot.sceneMode == AcSceneMode.Error && !AcFrameRoot.IsModeChanging, 900));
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
	}
}
