// Common skills (the skill types with no store of their own) fired by the cabinet player with the skill key: each acts as its code says and ends after its time.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static BattleTests;
using SkillType = ChaseGame.GameConstants.SkillType;

public class BattleCommonSkillTests
{
	/// <summary>
	/// endsWithTheSkill says whether the acts check must be false again once the skill has ended;
	/// it is false for skills whose effect remains, such as a filled gauge or a completed move.
	/// </summary>
	[Theory]
	[InlineData(SkillType.OniSearch, true)]
	[InlineData(SkillType.ZoomOut, true)]
	[InlineData(SkillType.Camouflage, true)]
	[InlineData(SkillType.SpeedUp, true)]
	[InlineData(SkillType.KillerSliding, true)]
	[InlineData(SkillType.HiJump, false)]
	[InlineData(SkillType.DashGaugeKaifukuUp, false)]	// its gauge stays ahead once filled faster
	[InlineData(SkillType.RecoveryDashGauge, false)]
	[InlineData(SkillType.ChargeMainSkillGauge, false)]
	[InlineData(SkillType.ReturnBase, false)]
	[InlineData(SkillType.FastStep, false)]
	[InlineData(SkillType.KururuAmoreOverdose, true)]
	[InlineData(SkillType.GinrinkoPierce, false)]
	public void SkillFiresWithAFullGaugeActsAndEnds(SkillType type, bool endsWithTheSkill)
	{
		var main = BattleTests.Battle();
		var (s, u) = (main.Stores, main.Root.BattlePlayerUnits[0]);
		ClientChaser(main);	// the skills are the chasers'
		var j = s.RuleJudgements;
		var on = new List<bool>();
		var team = new HashSet<int>();
		// OnChange fires with true when the skill starts and false when it ends, so a count of 1
		// means started and 2 means ended.
		s.SkillDataStore.OnChange += (a, en, p, l, e) => on.Add(e);
		// team keeps the entries that currently have a team effect, adding on start and removing
		// on end.
		s.SkillDataStore.OnChangeTeamEffect += (a, en, p, l, e) => { if (e) team.Add(en); else team.Remove(en); };
		s.SkillDataStore.SetSkill(0, (int)type, 1, (int)type, 1);
		// The skill gauge is filled so that a single key press can fire the skill.
		s.SkillDataStore.ServerDebugSkillGaugeFullCharge();
		// Both dash gauges are emptied so that refill skills show a change and player 0's gauge
		// can be compared with player 1's.
		j.DashGauge.ServerConsumeDashGauge(0, 100);
		j.DashGauge.ServerConsumeDashGauge(1, 100);
		// The start position lets ReturnBase and FastStep be detected by a move of more than 1.5
		// units.
		var start = u.Rigidbody.position;
		Func<bool> acts = type switch
		{
			SkillType.Camouflage => () => !s.MinimapStore.GetPlayerVisible(0),
			SkillType.SpeedUp => () => j.SpeedrateNonMultiplayUpJudgement.Value(0) > 1f,
			SkillType.KillerSliding => () => j.SpeedrateNonMultiplayUpJudgement.Value(0) > 1f && State(u) == "Base Layer.Sliding",
			SkillType.HiJump => () => State(u) == "Base Layer.HiJump",
			SkillType.DashGaugeKaifukuUp => () => j.DashGauge.GaugeRate(0) > j.DashGauge.GaugeRate(1),	// faster than the teammate's
			SkillType.RecoveryDashGauge => () => j.DashGauge.GaugeRate(0) == 100,
			SkillType.ChargeMainSkillGauge => () => s.SkillDataStore.CurrentSkillEnergy(0) >= 50f,
			SkillType.ReturnBase or SkillType.FastStep => () => (u.Rigidbody.position - start).magnitude > 1.5f,
			SkillType.KururuAmoreOverdose => () => team.SetEquals(new[] { 0, 1, 2 }),
			SkillType.GinrinkoPierce => () => s.ResultInfoStore.GetHitSkillCount(0) == 1,
			_ => () => s.BattleBuffEffectStore.GetBuffList(0).Count > 0 && s.BattleBuffEffectStore.GetBuffList(1).Count == 0,
		};
		// Holding X for 2 frames is the skill key of the cabinet player, player 0.
		Engine.PressKey(KeyCode.X, 2);
		Assert.True(Engine.RunUntil(() => on.Count == 1, 90));
		Assert.True(Engine.RunUntil(acts, 60));
		Assert.True(Engine.RunUntil(() => on.Count == 2, 600));	// the skill's end polls in real time
		Engine.RunFrames(2);
		if (endsWithTheSkill) Assert.False(acts());
		// Whatever the type, player 0 must have no buffs left after the end, and the log must show
		// no exception.
		Assert.Empty(s.BattleBuffEffectStore.GetBuffList(0));
		Assert.False(BattleTests.Log.Has("[Exception]"));
	}
}
