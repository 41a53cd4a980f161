// The CPU players in the owner's battle: the stage's CPU manager gives the COM seats brains that drive their units.
using System.Linq;
using UnityEngine;
using Xunit;

public class CpuTests
{
	static void Place(IBattlePlayerUnit unit, float x, float z)
	{
		var t = new GameObject("At").transform;
		t.position = new Vector3(x, 0, z);
		unit.RespawnWarp.SetPositionAndRotation(t);
	}

	static ICpuManager Cpu(GameMainManager main) => main.Stores.SyncStageObjects.CpuManager;

	/// <summary>The chase think of the brain of the unit at index i.</summary>
	static object Chase(ICpuManager cpu, int i) => typeof(CpuAgentBrain).GetField("thinkOniChase", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(cpu.CpuAgents[i].CpuAgentBrain);

	[Fact]
	public void CpuChaserGoesForTheNearestRunnerAndDownsIt()
	{
		var main = BattleTests.Battle();
		var units = main.Root.BattlePlayerUnits;
		Place(units[1], 0, -24);	// in sight of the chasers (entries 3-5 at z -30), nearer than entry 2
		Place(units[2], 0, -12);
		(int killer, int target) down = (-1, -1);
		main.Stores.BattleTeamStore.OnDown += (k, t, _) => { if (down.killer < 0) down = (k, t); };
		Assert.True(Engine.RunUntil(() => down.killer >= 0, 600));	// the runners flee: a chase takes 3-6 s (its timing varies with the machine's clock)
		Assert.Equal(1, down.target);
		Assert.True(down.killer >= 3);
	}

	[Fact]
	public void AnEnemyAtTheGateCountsWhereverTheFirstEnemyIs()
	{
		var main = BattleTests.Battle();
		var units = main.Root.BattlePlayerUnits;
		var gate = main.Stores.SyncStageObjects.EscapeButton.Transform.position;
		Place(units[0], gate.x + 30, gate.z);	// the first runner far from the gate, the next one beside it
		Place(units[1], gate.x + 2, gate.z);
		Engine.RunFrames(2);
		var near = typeof(ACpuThinkAction).GetMethod("IsEnemyNearGoal", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		Assert.True((bool)near.Invoke(Chase(Cpu(main), 3), new object[] { 10f }));
	}

	[Fact]
	public void CpuRunnerChargesItsKeyPowerAtTheChargePoint()
	{
		var main = BattleTests.Battle();
		var s = main.Stores;
		Place(main.Root.BattlePlayerUnits[1], 10, 5);
		s.PlayerKeyPowerStore.ServerGainPlayerKeyPower(1, 100, true);	// as check points give it
		Assert.True(Engine.RunUntil(() => s.MasterKeyStore.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA) > 0, 300));
		Assert.True(s.PlayerKeyPowerStore.ServerGetKeyPower(1) < 100);
	}

	[Fact]
	public void EachGradePicksItsOwnThinks()
	{
		var main = BattleTests.Battle();
		var cpu = Cpu(main);
		Assert.IsType<CpuOniChaseNormal>(Chase(cpu, 3));	// the COM rows' levels 1-9
		cpu.FinalizeMng();
		cpu.InitializeTutorial(main.Stores, main.Root);
		Assert.IsType<CpuOniChaseTutorial>(Chase(cpu, 3));
		var user = ChaseGame.UserData.XrpcDataManager.Instance.UserCustomize;
		var mode = user.SelectMode;
		try
		{
			user.SetSelectMode(ChaseGame.GameConstants.Mode.Practice);
			user.SetPracticeModeParameter(0, "Shibuya01", false);	// practice at level 0: the beginner's
			cpu.FinalizeMng();
			cpu.Initialize(main.Stores, main.Root, true);
			Assert.IsType<BeginnerCpuOniChase>(Chase(cpu, 3));
		}
		finally { user.SetSelectMode(mode); }
	}

	[Fact]
	public void LevelChangeChangesTheThinkLevel()
	{
		var main = BattleTests.Battle();
		var cpu = Cpu(main);
		cpu.DebugChangeCpuLevel(5);
		cpu.ChangeCpuLevel(3, 9);
		Assert.Equal(new[] { 5, 5, 5, 9, 5, 5 }, cpu.CpuAgents.Select(a => a.CpuAgentBrain.ThinkLevel));
	}

	[Fact]
	public void ChaserAtLevelSixWithAnEmptyUniqueGaugeThinksOn()
	{
		var main = BattleTests.Battle(GameMainPhaseDefine.Phase.EntryDemoKeep);
		var unit = main.Root.BattlePlayerUnits[5];	// after entry 3 in the manager's step
		var cpu = Cpu(main);
		cpu.FinalizeMng();
		cpu.Initialize(main.Stores, main.Root, true);	// levels that do not drift with the turn's time
		cpu.ChangeCpuLevel(3, 6);	// from level 6 a chaser weighs switching to its unique skill, selected and not yet usable
		Assert.True(Engine.RunUntil(() => main.Stores.PhaseStore.Phase == GameMainPhaseDefine.Phase.Normal, 300));
		Assert.Equal(ChaseGame.GameConstants.Skill.Unique, unit.PlayerSkill.SelectedSkill);
		var start = unit.Rigidbody.position;
		Engine.RunFrames(180);
		Assert.DoesNotContain(BattleTests.Log, l => l.Contains("[Exception]"));
		Assert.True((unit.Rigidbody.position - start).magnitude > 1);
	}

	[Fact]
	public void CpuOnlyBattleRunsToItsResult()
	{
		var main = BattleTests.Battle();
		var unit = main.Root.BattlePlayerUnits[0];
		var log = new System.Collections.Generic.List<string>();
		Engine.Output += l => { lock (log) log.Add(l); };
		ChaseGame.GameSystemInitializer.Setup();	// as at a start: it starts the sub display's touch system, which the aging's touch simulation uses
		var aging = new GameObject("Aging").AddComponent<OBLAZAAgingPlayManager>();	// the aging run switches every unit to its CPU input
		try
		{
			Assert.Same(Cpu(main).CpuAgents[0].CpuInput, unit.SyncUseCase.ChaseBattleInput);
			var start = unit.Rigidbody.position;
			main.Stores.BattleTimerStore.SetSakasamaTimer(3);
			Assert.True(Engine.RunUntil(() => main.IsFinished, 600));
			Assert.True((unit.Rigidbody.position - start).magnitude > 3);
			Assert.Null(Cpu(main).CpuAgents);
			Assert.DoesNotContain(log, l => l.Contains("[Exception]"));
		}
		finally { Object.DestroyImmediate(aging.gameObject); }
	}
}
