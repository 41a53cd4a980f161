// Unique skills in a battle: the cabinet player as a chaser fires its skill with the skill key once its gauge is full;
// each skill reaches the players its store and judgements pick (a runner, its own team, or itself) and ends after its time.
using System;
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;
using Xunit;
using static BattleTests;

public class BattleSkillTests
{
	/// <summary>A battle where entry 0 is a chaser with the unique skill, runner 3 just ahead of it and its teammate 1 behind.</summary>
	(GameMainDataStores s, IBattlePlayerUnit[] u) Chaser(int skillId)
	{
		var main = BattleTests.Battle();
		var s = main.Stores;
		s.SyncStageObjects.CpuManager.FinalizeMng();	// the COM seats stand still
		ClientChaser(main);
		Engine.RunFrames(2);
		var u = main.Root.BattlePlayerUnits;
		var at = u[0].Rigidbody.transform;
		u[3].Rigidbody.position = at.position + at.forward * 0.8f;
		u[1].Rigidbody.position = at.position - at.forward * 0.8f;
		s.SkillDataStore.SetSkill(0, skillId, 1, skillId, 1);
		return (s, u);
	}

	[Fact]
	public void ASkillFiresOnlyWithAFullGauge()
	{
		var (s, u) = Chaser(5);
		var fired = new List<int>();
		s.SkillDataStore.OnPlaySkill += (en, id) => fired.Add(en);
		Engine.PressKey(KeyCode.X, 2);
		Engine.RunFrames(30);
		Assert.Empty(fired);
		s.SkillDataStore.ServerDebugSkillGaugeFullCharge();
		Engine.PressKey(KeyCode.X, 2);
		Engine.RunFrames(30);
		Assert.Equal(new[] { 0 }, fired);
		Assert.InRange(s.SkillDataStore.CurrentSkillEnergy(0), 0f, 1f);	// spent, and refilling at 1 a second
	}

	/// <summary>Whom the skill reaches: 0 itself, 1 its teammate, 3 the runner; the other of teammate and runner it must not reach.</summary>
	[Theory]
	[InlineData(1, 3)] [InlineData(2, 3)] [InlineData(3, 3)] [InlineData(4, 3)] [InlineData(5, 3)] [InlineData(10, 3)] [InlineData(11, 3)] [InlineData(13, 0)]
	[InlineData(17, 3)] [InlineData(19, 3)] [InlineData(20, 3)] [InlineData(21, 1)] [InlineData(23, 3)] [InlineData(24, 3)] [InlineData(26, 3)]
	public void EachUniqueSkillReachesWhomItShould(int skillId, int whom)
	{
		var (s, u) = Chaser(skillId);
		var team = new List<int>();
		s.SkillDataStore.OnChangeTeamEffect += (aid, en, p, lv, on) => { if (on) team.Add(en); };
		Func<IBattlePlayerUnit, bool> reached = (GameConstants.SkillType)skillId switch
		{
			GameConstants.SkillType.Chokurei => x => State(x).StartsWith("Base Layer.Skill003"),
			GameConstants.SkillType.PineBomb or GameConstants.SkillType.WaterMelonLandMine => x => State(x) == "Base Layer.Stun",
			GameConstants.SkillType.Enki => x => x.Player.StateBehaviour.ShareData.changeStatesCondisionPlayerEntryNumber == 0,
			GameConstants.SkillType.ChiamoHeavenWings => x => State(x) == "Base Layer.BigJump",
			GameConstants.SkillType.ThrowSakuraMochi => x => x.SpeedRate.NonMultiplyRateMax == 0.5f,
			GameConstants.SkillType.MarariyaWakuwakuAlchemy => x => s.ItemDataStore.GetPlayerPossessItem(x.EntryNumber) == (int)GameConstants.ItemType.PoisonBottle,
			GameConstants.SkillType.KururuAmoreOverdose => x => team.Contains(x.EntryNumber),
			_ => x => x.TeamMember.IsDown,
		};
		s.SkillDataStore.ServerDebugSkillGaugeFullCharge();
		Engine.PressKey(KeyCode.X, 2);
		Assert.True(Engine.RunUntil(() => reached(u[whom]), 150), State(u[whom]));
		Assert.False(reached(u[whom == 1 ? 3 : 1]));
		Engine.RunFrames(60);
		Assert.False(Log.Has("[Exception]"));
	}

	[Fact]
	public void ASkillEndsAfterItsTime()
	{
		var (s, u) = Chaser(5);
		float on = 0, off = 0;
		s.SkillDataStore.OnChange += (aid, en, p, lv, enable) => { if (enable) on = Time.time; else off = Time.time; };
		s.SkillDataStore.ServerDebugSkillGaugeFullCharge();
		Engine.PressKey(KeyCode.X, 2);
		Assert.True(Engine.RunUntil(() => on > 0, 60));
		Assert.Equal(0, u[3].Player.StateBehaviour.ShareData.changeStatesCondisionPlayerEntryNumber);	// cursed by 0
		Assert.True(Engine.RunUntil(() => off > 0, 600));
		Assert.InRange(off - on, 3f, 3.5f);
		Assert.Equal(-1, u[3].Player.StateBehaviour.ShareData.changeStatesCondisionPlayerEntryNumber);
	}
}
