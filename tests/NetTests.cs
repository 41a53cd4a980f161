// Tests of the server client and the player data: the game's own request classes and data managers against the XRPC and game-server stand-ins.
using System;
using System.Collections;
using System.Linq;
using ChaseGame.UserData;
using CYNEBEX;
using JALTEDOR;
using UnityEngine;
using Xunit;
using static JALTEDOR.OblazaXrpcModuleTypes;

public class NetTests
{
	/// <summary>A fresh start (it registers the modules; it ends at the licence screen 1501, the net works behind it) and server, a card entered for refId.</summary>
	static System.Collections.Generic.List<string> Fresh(string refId = "REF0001")
	{
		var log = Run.Boot();
		MasterDataManager.LoadMasterData();	// the shipped master data, loaded as the entry flow (not in the code) would before the player data
		XrpcGameServer.Reset();
		UJKPlaySession.Instance.SetEntryResult(null, false, true, refId, refId, false);
		return log;
	}

	/// <summary>Runs a coroutine of the game until it ends (on the play session, which outlives the data manager).</summary>
	static void Play(IEnumerator co, int maxFrames = 600)
	{
		bool done = false;
		IEnumerator Wrap() { yield return co; done = true; }
		UJKPlaySession.Instance.StartCoroutine(Wrap());
		Assert.True(Engine.RunUntil(() => done, maxFrames), "coroutine did not end");
	}

	/// <summary>Drops the data manager as the game does (unloads its layer scene); the next Instance starts from defaults.</summary>
	static XrpcDataManager Renew()
	{
		Play(XrpcDataManager.DestroyAsync());
		Engine.RunFrames(2);
		return XrpcDataManager.Instance;
	}

	/// <summary>A new player: load answers 123, gets the defaults, saves them; changes are saved and a later load sees them.</summary>
	[Fact]
	public void NewPlayer_GetsDefaults_ChangeSaveLoad_SeesChange()
	{
		Fresh();
		var mgr = XrpcDataManager.Instance;
		Play(mgr.CoCheckIn());
		Assert.True(mgr.IsAlreadyLogIn);
		Play(mgr.CoLoadAll(null, null));
		Assert.Equal(XrpcMethodErrorType.E_NODATA, mgr.ErrorType);
		mgr.SetNewData();
		Assert.Equal(ChaseGame.GameConstants.Mode.Local, mgr.UserCustomize.SelectMode);
		Assert.Equal(ChaseGame.ShogoActionType.Initial, MasterDataManager.GetInstance().Shogo.param.Find(p => p.id == mgr.CharaCustomize.GetCharaData(1).shogoID)?.actionType);
		string defaultName = mgr.UserCustomize.Name;
		Play(mgr.CoSaveAll(true));
		Assert.Equal(XrpcMethodErrorType.E_NON, mgr.ErrorType);

		mgr.UserCustomize.SetName("TESTER");
		mgr.PossessionData.IncreaseItemNum("CONS00000001", 2);
		Play(mgr.CoSaveAll());
		Assert.Equal(XrpcMethodErrorType.E_NON, mgr.ErrorType);

		mgr = Renew();
		Assert.Equal(defaultName, mgr.UserCustomize.Name);
		Play(mgr.CoLoadAll(null, null));
		Assert.Equal(XrpcMethodErrorType.E_NON, mgr.ErrorType);
		Assert.False(mgr.IsOlderVersion);
		Assert.Equal("TESTER", mgr.UserCustomize.Name);
		Assert.Equal(2, mgr.PossessionData.GetItemNum("CONS00000001"));

		Play(mgr.CoCheckIn());
		Play(mgr.CoCheckOut());
		Assert.False(mgr.IsAlreadyLogIn);
		Assert.Empty(XrpcGameServer.CheckedIn);
	}

	/// <summary>Data saved by a newer version is refused (UserDataNotSupportException) and flags the manager; so does a newer last-play soft id.</summary>
	[Fact]
	public void NewerData_IsRefused_AndFlagsOlderVersion()
	{
		var log = Fresh();
		var mgr = XrpcDataManager.Instance;
		mgr.SetNewData();
		Play(mgr.CoSaveAll(true));
		XrpcGameServer.Players["REF0001"][("UserCustomize", "noSlot")].version = int.MaxValue;
		mgr = Renew();
		Play(mgr.CoLoadAll(null, null));
		Assert.True(mgr.IsOlderVersion);
		Assert.True(log.Has("UserDataNotSupportException"));

		XrpcGameServer.Players["REF0001"].Remove(("UserCustomize", "noSlot"));
		var play = XrpcGameServer.Players["REF0001"][("UserPlayData", "noSlot")];
		string soft = Avs.GetSoftIdCode();
		play.jsondata = play.jsondata.Replace(soft, soft.Substring(0, 10) + (int.Parse(soft.Substring(10)) + 1));
		mgr = Renew();
		Play(mgr.CoLoadAll(null, null));
		Assert.Equal(XrpcMethodErrorType.E_NON, mgr.ErrorType);
		Assert.True(mgr.IsOlderVersion);
	}

	/// <summary>A failed save is tried again 15-19 s later, up to 4 tries; after the 4th failure it reports E_SAVE.</summary>
	[Fact]
	public void Save_RetriesOnFailure_ThenGivesUp()
	{
		Fresh();
		var mgr = XrpcDataManager.Instance;
		mgr.SetNewData();
		XrpcGameServer.FailNext["player.dataSave"] = 2;
		float t0 = Time.time;
		Play(mgr.CoSaveAll(true), 5000);
		Assert.Equal(XrpcMethodErrorType.E_NON, mgr.ErrorType);
		Assert.InRange(Time.time - t0, 30f, 38.5f);
		Assert.True(XrpcGameServer.Players.ContainsKey("REF0001"));

		XrpcGameServer.Reset();
		XrpcGameServer.FailNext["player.dataSave"] = 4;
		Play(mgr.CoSaveAll(true), 6000);
		Assert.Equal(XrpcMethodErrorType.E_SAVE, mgr.ErrorType);
		Assert.False(XrpcGameServer.Players.ContainsKey("REF0001"));
	}

	/// <summary>A drawn gacha item stays pending on the server until a save reports it received: the next entry applies it once.</summary>
	[Fact]
	public void GachaReceipt_IsAppliedOnce()
	{
		Fresh();
		var g = new XrpcGameServer.GachaSchedule { gachaid = "G1", starttime = 0, endtime = long.MaxValue / 2 };
		g.items.Add("CONS00000007");
		XrpcGameServer.GachaSchedules.Add(g);
		var mgr = XrpcDataManager.Instance;
		mgr.SetNewData();
		Play(mgr.CoSaveAll(true));
		Play(mgr.CoCheckIn());
		Play(mgr.CoDrawGacha("G1", GachaType.KAISU.GOREN));
		Assert.Equal(XrpcMethodErrorType.E_NON, mgr.GachaErrorType);
		Assert.Equal(5, mgr.GachaDataList.Count());

		for (int i = 0; i < 2; i++)
		{
			mgr = Renew();
			Play(mgr.LoadInEntry(null, null));
			Assert.Equal(XrpcMethodErrorType.E_NON, mgr.ErrorType);
			Assert.Equal(5, mgr.PossessionData.GetItemNum("CONS00000007"));
		}
		Assert.Empty(XrpcGameServer.PendingReceipts["REF0001"]);
	}

	/// <summary>Before the start registers the modules a call fails as the transport does; after, every entry is carried.</summary>
	[Fact]
	public void Start_RegistersModules_EveryEntryIsCarried()
	{
		Fresh();
		AvsEa3Xrpc.ResetModules();
		bool? bootError = null;
		Play(PcbControl.CoBoot(e => bootError = e));
		Assert.True(bootError);
		var unregistered = OblazaXrpcModule.XrpcMethodPlayerCheckIn.Request("REF0001");
		Engine.RunFrames(1);
		Assert.Equal(XrpcStatus.FAULT_NO_METHOD, unregistered.Status.fault_code);

		Fresh();
		Play(PcbControl.CoBoot(e => bootError = e));
		Assert.False(bootError);
		Assert.True(PcbControl.boot_id > 0);

		// operator settings: the shipped defaults, saved through system.dataSave; then the system data and rank-up load
		foreach (var (type, slot, file) in new[] { ("play_stage", "", "play_stage"), ("skill", "", "skill"), ("shop_item", "", "shop_item"),
			("kakera_view", "", "kakera_view"), ("game_config", "0", "game_config"), ("game_config", "contribution", "game_config_contribution"),
			("game_config", "sakasama", "game_config_sakasama"), ("game_config", "practice", "game_config_practice"),
			("game_config", "battle_item", "game_config_battle_item"), ("mode_select_config", "", "mode_select_config"),
			("verification", "", "verification"), ("rankingdata", "", "open_ranking") })
		{
			var json = Resources.Load<TextAsset>("system_data/" + file + ".json")?.text ?? "{\"ranking_id\":\"R1\",\"ranking_mode\":0}";
			var set = OblazaXrpcModule.XrpcMethodSetSystemData.Request(type, "PCBID", slot, 0, json, 0);
			Engine.RunFrames(1);
			Assert.False(set.Status.HasError());
		}
		SystemDataManager.Result? sys = null;
		SystemDataManager.Instance.GetSystemData(r => sys = r);
		Engine.RunUntil(() => sys != null, 600);
		Assert.Equal(SystemDataManager.Result.Success, sys);
		Assert.Equal("R1", SystemDataManager.Instance.OpenRanking.ranking_id);
		Assert.NotNull(SystemDataManager.Instance.RankUpData);

		// the player's ranking record goes up with a save; ranking and now-rank read it back
		var mgr = XrpcDataManager.Instance;
		mgr.SetNewData();
		Play(mgr.CoSaveAll(true));
		mgr.RankingData.AddRankingPoint("R1", 1, 500, 0);
		mgr.UserCustomize.SetName("RANKER");
		Play(mgr.CoSaveAll());
		SystemDataManager.Result? rank = null;
		RankingDataManager.Instance.GetRankingData("R1", r => rank = r);
		Engine.RunUntil(() => rank != null, 600);
		Assert.Equal(SystemDataManager.Result.Success, rank);
		Assert.Equal("RANKER", RankingDataManager.Instance.OpenRanking.Ranking.First().PlayerName);
		Play(mgr.CoLoadAll("R1", null));
		Assert.Equal(1, mgr.RankingData.NowRank);

		var match = new NetGameMatching { Refid = "REF0001" };
		Play(match.MatchMake());
		Assert.True(match.isSucceeded && match.isHost);
		// the next player here joins that open match: each answer repeats the ID sent, so the third answer stands
		var join = new NetGameMatching { Refid = "REF0002" };
		Play(join.MatchMake());
		Assert.True(join.isSucceeded && !join.isHost && join.MatchID == match.MatchID);

		var net = new NetGameData();
		Play(net.CoSendErrorLog(new ErrorLog()));
		Play(net.CoSendOnlineUpdateStatus(new OnlineUpdateStatus()));
		Play(net.CoSendWin10ActLogStatus(new Win10ActLogStatus()));
		Assert.Equal(new[] { "error_log", "online_update_status", "win10_actlog" }, XrpcGameServer.Results.Select(r => r.resulttype));
		var pcb = OblazaXrpcModule.XrpcMethodSetPcbUpdateStatus.Request(1, 0, 50);
		Engine.RunFrames(1);
		Assert.False(pcb.Status.HasError());
	}

	/// <summary>The transport answers on a later frame, so the fetch's coroutine ends after it started and a second fetch answers too.</summary>
	[Fact]
	public void SystemData_SecondFetchAnswers()
	{
		Fresh();
		for (int i = 0; i < 2; i++)
		{
			SystemDataManager.Result? sys = null;
			SystemDataManager.Instance.GetSystemData(r => sys = r);
			Assert.True(Engine.RunUntil(() => sys != null, 600));
		}
	}

	/// <summary>The server keeps its store in its file in the run folder: a player's save loads again after a restart there.</summary>
	[Fact]
	public void PlayerSave_SurvivesRestart()
	{
		Fresh();
		var mgr = XrpcDataManager.Instance;
		mgr.SetNewData();
		mgr.UserCustomize.SetName("KEPT");
		Play(mgr.CoSaveAll(true));

		Run.BootIn(Engine.RunFolder);
		UJKPlaySession.Instance.SetEntryResult(null, false, true, "REF0001", "REF0001", false);
		mgr = XrpcDataManager.Instance;
		Play(mgr.CoLoadAll(null, null));
		Assert.Equal(XrpcMethodErrorType.E_NON, mgr.ErrorType);
		Assert.Equal("KEPT", mgr.UserCustomize.Name);
	}
}
