// The battle: the game-main owner's scene loaded behind the licence check, with the cabinet player on keys and the other seats idle.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Phase = GameMainPhaseDefine.Phase;

public class BattleTests
{
	/// <summary>Every line logged since the last battle's scene loaded.</summary>
	internal static System.Collections.Generic.List<string> Log { get; private set; }

	/// <summary>The cabinet I/O started, then the owner's scene, played until the battle is in the given phase.</summary>
	internal static GameMainManager Battle(Phase until = Phase.Normal)
	{
		var log = Log = Run.Scene("AcFrameEmpty");
		UJKAudio.Instance.Initialize();	// the audio, as the start's set-up initialises it
		UJKIO.Instance.Startup();
		Assert.True(Engine.RunUntil(() => UJKIO.Instance.startupStatus == UJKIO.StartupStatus.Finish && UJKAudio.isInitialLoaded, 300));
		SceneManager.LoadScene("GameMainManager");
		GameMainManager main = null;
		Assert.True(Engine.RunUntil(() => (main ??= Object.FindObjectOfType<GameMainManager>())?.Stores?.PhaseStore?.Phase >= until, 1200), until.ToString());
		Assert.False(log.Has("[Exception]"), string.Join("\n", log.Where(l => l.Contains("Exception"))));
		return main;
	}

	/// <summary>The name of the unit's current character state.</summary>
	internal static string State(IBattlePlayerUnit u) => PlayerCharaStateKey.FullPathHash2Name(u.Player.StateBehaviour.CurrentHash);

	/// <summary>Team A (entry 0's) becomes the chasers and team B the runners, as a role change makes them.</summary>
	internal static void ClientChaser(GameMainManager main)
	{
		var teams = (BattleTeamStore)main.Stores.BattleTeamStore;
		teams.ServerChangeRole(ChaseGame.GameConstants.Role.Chaser, ChaseGame.GameConstants.Role.Getter);
		main.Root.ServerChangeTeamRole(teams);
	}

	[Fact]
	public void TimeUpEndsTheBattleWithItsResult()
	{
		var main = Battle();
		var s = main.Stores;
		Assert.Equal(6, main.Root.BattlePlayerUnits.Length);
		Assert.All(main.Root.BattlePlayerUnits, u => Assert.NotNull(u.Player));
		s.BattleTimerStore.SetSakasamaTimer(2);
		IResultInfo result = null;
		s.ResultInfoStore.OnFixResultInfo += r => result = r;
		Assert.True(Engine.RunUntil(() => main.IsFinished, 600));
		Assert.Equal(Phase.end, s.PhaseStore.Phase);
		Assert.True(result.IsFixed);
		Assert.Equal(6, result.ResultPlayerInfoList.Count);
	}

	[Fact]
	public void RunnersDownedOutSwapRolesWithTheChasers()
	{
		var main = Battle();
		var s = main.Stores;
		s.SyncStageObjects.CpuManager.FinalizeMng();	// the COM seats stand still
		var phases = new System.Collections.Generic.List<Phase>();
		s.PhaseStore.OnChange += (_, p) => phases.Add(p);
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (int en = 0; en < 3; en++) s.RuleJudgements.Respawn.Entry(3, en);	// each runner downed, as an attack's hit enters it
		Assert.True(Engine.RunUntil(() => phases.Contains(Phase.Normal), 300));
		Assert.Equal(new[] { Phase.RoleChangeEnter, Phase.RoleChanging, Phase.RoleChangeExit, Phase.Normal }, phases);
		Assert.Equal(ChaseGame.GameConstants.Role.Chaser, s.BattleTeamStore.ServerGetRole(BattleTeamDefs.EntryTeam.TeamA));
		Assert.Equal(1, s.ResultInfoStore.RoleChangeCount);
		// Each unit stands at its new role's start point with its role's model, also once the downs' respawn time (3 s of the machine's clock) is over.
		System.Threading.Thread.Sleep(System.Math.Max(0, 3500 - (int)clock.ElapsedMilliseconds));
		Engine.RunFrames(10);
		Assert.All(main.Root.BattlePlayerUnits, u =>
		{
			var off = s.RespawnPositionStore.GetRespawnPoint(u.EntryNumber).transform.position - u.Rigidbody.position;
			Assert.True(new Vector2(off.x, off.z).magnitude < 0.5f, u.EntryNumber.ToString());
			Assert.Equal(u.EntryNumber < 3 ? BattlePlayerUnitDefines.ModelType.Oni : BattlePlayerUnitDefines.ModelType.Hito, u.ModelType);
		});
	}

	[Fact]
	public void StageGimmicksJumpAndWarpTheRunner()
	{
		var main = Battle();
		var s = main.Stores;
		var unit = main.Root.BattlePlayerUnits[0];
		unit.RespawnWarp.SetPositionAndRotation(GameObject.Find("BigJumpPoint01").transform);
		Assert.True(Engine.RunUntil(() => State(unit) == "Base Layer.BigJump", 60));
		Assert.Equal(1, s.BigJumpPointStore.ServerBigJumpCount(0));
		Assert.True(Engine.RunUntil(() => State(unit) == "Base Layer.Idle", 300));	// landed on the pad, which waits its reuse time
		var pair = GameObject.Find("WarpPoint01B").transform.position;
		unit.RespawnWarp.SetPositionAndRotation(GameObject.Find("WarpPoint01A").transform);
		Assert.True(Engine.RunUntil(() => (unit.GameObject.transform.position - pair).magnitude < 0.5f, 200));
		Assert.Equal(1, s.WarpPointMlapiStore.WarpedCount(0));
		// The turned object shows the cabinet player's side: the runner's, then the chaser's after a role change.
		var turned = GameObject.Find("TurnedObjects").transform.GetChild(0);
		Assert.True(turned.Find("GetterSide").gameObject.activeSelf && !turned.Find("ChaserSide").gameObject.activeSelf);
		ClientChaser(main);
		Assert.True(!turned.Find("GetterSide").gameObject.activeSelf && turned.Find("ChaserSide").gameObject.activeSelf);
		Assert.False(Log.Has("[Exception]"), string.Join("\n", Log.Where(l => l.Contains("Exception"))));
	}
}
