// Key power in the owner's battle: the charge point fills the team's master key, a full key opens the escape, a keyman at time-up brings overtime.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Phase = GameMainPhaseDefine.Phase;

public class BattleKeyPowerTests
{
	/// <summary>The battle in Normal with entry 0 (a runner) and a tap on the log from then on.</summary>
	static (GameMainManager, IBattlePlayerUnit, List<string>) Battle()
	{
		var main = BattleTests.Battle();
		var log = new List<string>();
		var o = Engine.Output;
		Engine.Output = l => { o(l); lock (log) log.Add(l); };
		return (main, main.Root.BattlePlayerUnits[0], log);
	}

	static void Warp(IBattlePlayerUnit unit, string to)
	{
		unit.RespawnWarp.SetPositionAndRotation(GameObject.Find(to).transform);
		Engine.RunFrames(10);
	}

	[Fact]
	public void RunnerChargesTheMasterKeyAtTheChargePoint()
	{
		var (main, unit, log) = Battle();
		var s = main.Stores;
		Warp(unit, "CheckPoint01");
		int kp = s.PlayerKeyPowerStore.ServerGetKeyPower(0);
		Assert.True(kp > 0);
		Warp(unit, "ChargePoint01");
		Engine.SetKey(KeyCode.C, true);
		Assert.True(Engine.RunUntil(() => s.PlayerKeyPowerStore.ServerGetKeyPower(0) < kp - 1, 600));
		Engine.SetKey(KeyCode.C, false);
		Assert.True(s.MasterKeyStore.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA) > 0);
		Assert.False(log.Has("[Exception]"), string.Join("\n", log));
	}

	[Fact]
	public void TheTeamsChainFromACheckPointEndsWhenItsTimeRunsOut()
	{
		var (main, unit, log) = Battle();
		var s = main.Stores;
		s.SyncStageObjects.CpuManager.FinalizeMng();	// the COM seats stand still
		var chainsA = new List<int>();
		s.ChainScoreStore.OnChange += (a, b, extraA, extraB) => chainsA.Add(a);
		Warp(unit, "CheckPoint01");
		Assert.Equal(1, chainsA[^1]);
		Warp(unit, "GetterRespawn1");
		Engine.RunFrames(8 * 60);
		Assert.Equal(0, chainsA[^1]);	// the name plates hear that the chain ended
	}

	[Fact]
	public void FullKeyOpensTheEscapeAndTheRunnersWin()
	{
		var (main, unit, log) = Battle();
		var s = main.Stores;
		Assert.False(s.EscapeButtonStore.EscapeButton.Enabled);
		s.MasterKeyStore.DirectChargePower(BattleTeamDefs.EntryTeam.TeamA, 1000);
		Assert.True(s.EscapeButtonStore.EscapeButton.Enabled);
		IResultInfo result = null;
		s.ResultInfoStore.OnFixResultInfo += r => result = r;
		Warp(unit, "EscapeButton");
		Assert.True(Engine.RunUntil(() => main.IsFinished, 200));
		Assert.False(result.IsDraw);
		Assert.Equal(s.BattleTeamStore.Member(0).Team, result.WinTeam);
	}

	[Fact]
	public void TimeUpWithAKeymanGoesToOverTime()
	{
		var (main, unit, log) = Battle();
		var s = main.Stores;
		s.MasterKeyStore.DirectChargePower(BattleTeamDefs.EntryTeam.TeamA, 1000);
		s.BattleTimerStore.SetSakasamaTimer(1);
		Assert.True(Engine.RunUntil(() => s.PhaseStore.Phase == Phase.OverTime, 120));
		Assert.Equal(20, s.BattleTimerStore.TimeLeft);
		s.BattleTimerStore.SetSakasamaTimer(1);
		Assert.True(Engine.RunUntil(() => main.IsFinished, 200));
		Assert.False(log.Has("[Exception]"), string.Join("\n", log));
	}
}
