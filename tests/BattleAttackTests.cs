// The cabinet player's keys in a battle, and a chaser's attack that downs a runner until the respawn.
using System.Diagnostics;
using ChaseGame;
using UnityEngine;
using Xunit;
using static BattleTests;

/// <summary>
/// Each test builds a battle through BattleTests.Battle() and drives it only by keys and by frames
/// run through Engine.
/// </summary>
public class BattleAttackTests
{
	[Fact]
	public void KeysMoveJumpSlideAndDashTheCabinetPlayer()
	{
		var u = BattleTests.Battle().Root.BattlePlayerUnits[0];
		var rb = u.Rigidbody;
		var start = rb.position;
		Engine.SetKey(KeyCode.UpArrow, true);
		Engine.RunFrames(30);
		Engine.SetKey(KeyCode.UpArrow, false);
		// Thirty frames with the up arrow held must carry the unit more than 2 units along z.
		Assert.True(rb.position.z - start.z > 2f, rb.position.ToString());
		Engine.PressKey(KeyCode.Space);
		Assert.True(Engine.RunUntil(() => rb.position.y > 1f, 60));
		// The jump counts as finished only when the unit is back on the ground and in Idle, so the
		// slide that follows starts from a standing state.
		Assert.True(Engine.RunUntil(() => rb.position.y < 0.01f && State(u) == "Base Layer.Idle", 120));
		Engine.PressKey(KeyCode.V);
		Assert.True(Engine.RunUntil(() => State(u) == "Base Layer.Sliding", 10));
		Engine.SetKey(KeyCode.Z, true);
		Assert.True(Engine.RunUntil(() => u.Dash.IsActivatingDash(), 90));
		// The key is released after the dash so it is not left held down.
		Engine.SetKey(KeyCode.Z, false);
	}

	[Fact]
	public void AChasersAttackDownsARunnerWhoRespawnsAfterTheRulesTime()
	{
		var main = BattleTests.Battle();
		var s = main.Stores;
		s.SyncStageObjects.CpuManager.FinalizeMng();	// the COM seats stand still
		var teams = (BattleTeamStore)s.BattleTeamStore;
		ClientChaser(main);
		Engine.RunFrames(2);
		// Unit 0 is the cabinet player's chaser and unit 3 the runner it attacks.
		var (chaser, runner) = (main.Root.BattlePlayerUnits[0], main.Root.BattlePlayerUnits[3]);
		// The chaser is put 0.8 units behind the runner, facing the same way, so the runner is
		// straight ahead and within the swing.
		chaser.Rigidbody.position = runner.Rigidbody.position - runner.Rigidbody.transform.forward * 0.8f;
		chaser.Rigidbody.rotation = runner.Rigidbody.rotation;
		Engine.PressKey(KeyCode.C);
		Assert.True(Engine.RunUntil(() => State(chaser) == "Base Layer.Attack.StandAttack1", 10));
		Assert.True(Engine.RunUntil(() => runner.TeamMember.IsDown, 60));
		// Wall-clock time from the down is measured, so the respawn delay is checked in seconds
		// rather than frames.
		var clock = Stopwatch.StartNew();
		var downAt = runner.Rigidbody.position;
		Assert.Equal(1, teams.ServerKillCount(0));
		Assert.True(Engine.RunUntil(() => State(runner) == "Base Layer.Down", 5));
		// The frame cap is so large that the 10 s limit is what ends a wait that fails.
		Assert.True(Engine.RunUntil(() => !runner.TeamMember.IsDown || clock.Elapsed.TotalSeconds > 10, 1000000));
		Assert.InRange(clock.Elapsed.TotalSeconds, 2.9, 10);
		Engine.RunFrames(2);
		Assert.Equal("Base Layer.Idle", State(runner));
		Assert.True(s.InvincibleTimeStore.IsInvincible(3));
		// The runner must come back more than 1 unit away from where it fell.
		Assert.True((runner.Rigidbody.position - downAt).magnitude > 1f);
	}

	[Fact]
	public void ASwingDamagesABreakableObjectOnce()
	{
		var main = BattleTests.Battle();
		main.Stores.SyncStageObjects.CpuManager.FinalizeMng();
		ClientChaser(main);
		Engine.RunFrames(2);
		var chaser = main.Root.BattlePlayerUnits[0];
		var target = Object.FindObjectOfType<BreakableObject>();
		var body = new GameObject("SecondBody") { tag = "BreakableObject" };	// a second body, out of reach at first
		body.transform.SetParent(target.transform, false);
		body.transform.position = Vector3.up * 50;
		body.AddComponent<BoxCollider>();
		chaser.Rigidbody.position = target.transform.position - Vector3.forward * 1.5f;
		chaser.Rigidbody.rotation = Quaternion.identity;
		Engine.PressKey(KeyCode.C);
		Assert.True(Engine.RunUntil(() => target.LifePoint == 2, 60));
		Engine.RunFrames(1);
		body.transform.position = target.transform.GetChild(0).position;	// where the swing hit the first
		Engine.RunFrames(3);
		// The life stays at 2: the second body entering the swing adds no second hit.
		Assert.Equal(2, target.LifePoint);
	}
}
