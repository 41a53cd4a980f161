// Abilities and their buffs in the owner's battle: the master data's abilities 1 (unique) and 2 (common) on their triggers, on the players they should reach, until their time ends.
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using UnityEngine;
using Xunit;

public class BattleAbilityTests
{
	[Fact]
	public void ARunnerDownedLetsEachChaserDashInActionForTheAbilitysTime()
	{
		var main = BattleTests.Battle();
		var units = main.Root.BattlePlayerUnits;
		bool[] Dashable() => units.Select(u => u.Player.StateBehaviour.ShareData.abilityDashableInAction).ToArray();
		main.Stores.RespawnStore.ServerEntried(3, 1);	// runner 1 downed: the chasers' ability 2 (DefeatHito, role Chaser); the runners' role does not meet it
		Engine.RunFrames(2);
		Assert.Equal(new[] { false, false, false, true, true, true }, Dashable());
		Engine.RunFrames(290);
		Assert.Equal(new[] { false, false, false, true, true, true }, Dashable());
		Engine.RunFrames(20);	// its 5 s are over
		Assert.All(Dashable(), Assert.False);
	}

	[Fact]
	public void LeavingTheChargePointSpeedsTheRunnerUpUntilItsTimeEnds()
	{
		var main = BattleTests.Battle();
		var unit = main.Root.BattlePlayerUnits[0];
		var staged = new List<bool>();
		main.Stores.AbilityDataStore.OnChangeAbilityStagingEffect += (actor, en, a, on) => { if (en == 0 && a.AbilitySetPos == GameConstants.AbilitySetPosition.Unique) staged.Add(on); };
		unit.RespawnWarp.SetPositionAndRotation(GameObject.Find("ChargePoint01").transform);
		Engine.RunFrames(10);
		Assert.Equal(1f, unit.SpeedRate.MultiplyUpRate);	// entering is not the trigger
		unit.Rigidbody.position = new Vector3(25, 0, 0);
		Engine.RunFrames(3);
		Assert.Equal(1.2f, unit.SpeedRate.MultiplyUpRate, 3);	// ability 1: +0.2 for 3 s
		Engine.RunFrames(200);	// past its 3 s
		Assert.Equal(1f, unit.SpeedRate.MultiplyUpRate);
		Assert.Equal(new[] { true, false }, staged);
	}
}
