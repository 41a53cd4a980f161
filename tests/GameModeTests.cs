// The game mode: its root (scene "UJKGameRoot") as the frame's game mode loads it behind the licence check, waiting for a player, and a play through the entry, the battle and the result.
using System.Linq;
using CYNEBEX;
using TestModeSkeleton;
using UnityEngine;
using Xunit;

public class GameModeTests
{
	const string Card = "E004010000000002", RefId = "REF0002";

	/// <summary>Boots to the licence screen 1501, then the frame's game mode behind the check, until its root waits for a player.</summary>
	static System.Collections.Generic.List<string> GameMode()
	{
		var log = Run.Boot();
		Assert.True(Engine.RunUntil(() => log.Has("Diagnostic -> Error") && !AcFrameRoot.IsModeChanging, 900));
		AcError.Clear();
		AcFrameRoot.ChangeMode(AcSceneMode.Game);
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<UJKGameRoot>() != null && AcFrameGame.EnableEnterTestMode, 900));
		return log;
	}

	static int Credit => CreditManager.Instance.GetCredit(CreditManager.SlotIndex.Slot1).credit;
	static void Press(KeyCode key) { Engine.PressKey(key); Engine.RunFrames(2); }

	[Fact]
	public void TooFewCreditsStartNothingAndTestLeavesToTheMenu()
	{
		GameMode();
		Press(KeyCode.X);	// no credit
		var coin = CabinetManager.Coin.Data;
		coin.Start = TestModeSkeleton.CabinetDef.CoinOptionsDef.Start.Credit02;
		try { Press(KeyCode.F3); Press(KeyCode.X); Engine.RunFrames(30); }
		finally { coin.Start = TestModeSkeleton.CabinetDef.CoinOptionsDef.Start.Credit01; }
		Assert.Null(Object.FindObjectOfType<BillingDialog>());
		Assert.Equal(1, Credit);
		Press(KeyCode.F1);
		Assert.True(Engine.RunUntil(() => AcFrameRoot.sceneMode == AcSceneMode.Test && !AcFrameRoot.IsModeChanging, 300));
	}

	/// <summary>One play from waiting: a coin, decide, credit in the billing dialog, the battle shortened to 2 s (where <paramref name="inBattle"/> looks at it), until the root waits again.</summary>
	static void Play(System.Action<GameMainManager> inBattle = null)
	{
		Press(KeyCode.F3);
		Press(KeyCode.X);
		Assert.False(AcFrameGame.EnableEnterTestMode);
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<BillingDialog>() != null, 120));
		Engine.RunFrames(3);
		Press(KeyCode.LeftArrow);	// credit
		Press(KeyCode.C);
		GameMainManager main = null;
		Assert.True(Engine.RunUntil(() => (main ??= Object.FindObjectOfType<GameMainManager>())?.Stores?.PhaseStore?.Phase >= GameMainPhaseDefine.Phase.Normal, 1800));
		Assert.Equal(0, Credit);
		Assert.Contains(RefId, XrpcGameServer.CheckedIn);
		inBattle?.Invoke(main);
		main.Stores.BattleTimerStore.SetSakasamaTimer(2);
		Assert.True(Engine.RunUntil(() => AcFrameGame.EnableEnterTestMode, 1200));
	}

	[Fact]
	public void CoinsAndDecidePlayThroughTheBattleAndSaveThePlayerTwice()
	{
		var log = GameMode();
		XrpcGameServer.RegisterCard(Card, RefId, "1234");
		Program.Keys("card " + Card);	// the card on the keyboard I/O's reader, as a try puts it there
		int chara = 0;
		Play(main => { chara = main.Stores.MatchingStore.Players[0].PlayerData.CharaId; main.Stores.RespawnStore.ServerEntried(3, 0); });	// the chaser 3 downs the cabinet player
		Assert.True(XrpcGameServer.Players.ContainsKey(RefId));
		Assert.Empty(XrpcGameServer.CheckedIn);
		// The play log holds the match's and the result's values: the only point of the battle is 3's, which takes the 1000.
		var playLog = JsonUtility.FromJson<LocaPlayLogData>(XrpcGameServer.Results.Single(r => r.resulttype == "play_log").jsondata);
		Assert.Equal((1, chara, 1, 50, false, 3), (playLog.humanCount, playLog.charaId, playLog.downCount, playLog.contributePoint, playLog.isMvp, playLog.mvpEntryNumber));
		ChaseGame.UserData.CharaStats stats = null;
		int plays = -1, contribution = -1;
		Play(main =>	// a second play in the same start reaches its battle and ends back at waiting too, with the first play in its data
		{
			var data = ChaseGame.UserData.XrpcDataManager.Instance;
			(plays, contribution) = (data.UserPlay.PlayCount, data.UserPlay.GetContributePointAverage());
			stats = data.StatsData.GetAchievementByCharacter(chara);
		});
		Assert.Equal((1, 50), (plays, contribution));
		Assert.Equal((1, 1, 1), (stats.play, stats.down, stats.win + stats.lose + stats.draw));
		var counts = CabinetManager.IOCounter.Data;	// each play's I/O counts, from its start (the billing's Left is before it)
		Assert.Equal(2ul, counts.count);
		Assert.Equal(0ul, counts.records[(int)IOCounter.Kind.AnalogStick_Op_L].sum);
		Assert.True(log.Has("AcPosev.Report /coin/start 1"));
		Assert.False(log.Has("[Exception]"));
	}

	[Fact]
	public void AnEmoneyCardIsCheckedInAndPaseliRefusedEndsThePlayWithoutABattle()
	{
		var log = GameMode();
		XrpcGameServer.RegisterCard(Card, RefId, "1234", ecflag: true);
		AvsEa3Coin.SetBalanceForTest(0);	// the account that the test opens holds nothing
		Program.Keys("card " + Card);
		Press(KeyCode.F3);
		Press(KeyCode.X);
		Assert.True(Engine.RunUntil(() => ChaseGame.Auth.AuthDialogCreator.AuthDialogComponent != null, 120));
		Engine.RunFrames(2);
		var plates = ChaseGame.Auth.AuthDialogCreator.AuthDialogComponent.GetComponentsInChildren<ChaseGame.Entry.NumberPad.NumberPlate>(true);
		foreach (var c in "1234") { plates.First(p => (int)p.GetLabel() == c - '0').OnButtonPressed(); Engine.RunFrames(1); }
		Assert.True(Engine.RunUntil(() => UJKPlaySession.Instance.isPaseliSessionOpen, 900));	// the PIN, then the e-money check-in
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<BillingDialog>()?.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Any(t => t.name == "TextPaseli" && t.text == "100") == true, 1200));	// offered, at its price
		Engine.RunFrames(3);
		Press(KeyCode.RightArrow);	// PASELI
		Press(KeyCode.C);
		bool battle = false;
		Assert.True(Engine.RunUntil(() => { battle |= Object.FindObjectOfType<GameMainManager>() != null; return AcFrameGame.EnableEnterTestMode; }, 1800));
		Assert.True(log.Has("SFX_SYS_PASELI_ERROR"));	// refused
		Assert.False(battle);
		Assert.Equal(1, Credit);
		Assert.Equal(0, UJKPlaySession.Instance.consumePaseliPrice);
		Assert.False(UJKPlaySession.Instance.isPaseliSessionOpen);
		Assert.False(log.Has("[Exception]"));
	}
}
