// Battle items used with the skill key when the skill can't fire: each acts as its item and the buffs say, and its effect ends.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static BattleTests;
using ItemType = ChaseGame.GameConstants.ItemType;

public class BattleItemEffectTests
{
	[Theory]
	[InlineData(ItemType.DashDrink, false)]
	[InlineData(ItemType.SpeedupShoes, true)]
	[InlineData(ItemType.KeyPowerBox, false)]
	[InlineData(ItemType.HiJumpFeather, false)]
	[InlineData(ItemType.SmokeGenerator, false)]
	[InlineData(ItemType.PortableWall, false)]
	[InlineData(ItemType.StealthPoncho, true)]
	[InlineData(ItemType.MagicalStick, true)]
	[InlineData(ItemType.PoisonBottle, false)]
	public void ItemActsWhenUsedAndEnds(ItemType item, bool endsWithTheEffect)
	{
		var main = BattleTests.Battle();
		var (s, u) = (main.Stores, main.Root.BattlePlayerUnits[0]);
		var j = s.RuleJudgements;
		var on = new List<bool>();
		s.ItemDataStore.OnChangeEffect += (en, id, e) => on.Add(e);
		// The dash gauge starts empty so that DashDrink refilling it to 100 can be seen.
		j.DashGauge.ServerConsumeDashGauge(0, 100);
		// Placed items are looked up under this object by the enum name plus 0, for example
		// "SmokeGenerator0".
		var world = UnityEngine.Object.FindObjectOfType<SyncBattleItemObject>().transform;
		Func<bool> acts = item switch
		{
			ItemType.DashDrink => () => j.DashGauge.GaugeRate(0) == 100,
			ItemType.SpeedupShoes => () => j.SpeedrateMultiplayUpJudgement.GetUnitSpeedBuffValues(0).ItemBuffValue > 1f,
			ItemType.KeyPowerBox => () => s.PlayerKeyPowerStore.ServerGetKeyPower(0) > 0,
			ItemType.HiJumpFeather => () => State(u) == "Base Layer.HiJump",
			ItemType.SmokeGenerator or ItemType.PortableWall => () => world.Find(item + "0") != null,
			ItemType.StealthPoncho => () => !s.MinimapStore.GetPlayerVisible(0),
			ItemType.MagicalStick => () => u.Player.IsMetamorphKeyPower,
			_ => () => State(u) == "Base Layer.Stun",
		};
		// The item is handed to seat 0 directly rather than picked up from a box.
		s.ItemDataStore.SetPlayerPossessItem(0, (int)item);
		Engine.PressKey(KeyCode.X, 2);
		// The item must both report its start and act within 30 frames.
		Assert.True(Engine.RunUntil(() => on.Contains(true) && acts(), 30));
		if (item == ItemType.MagicalStick) Engine.PressKey(KeyCode.Z, 2);	// a dash ends the transformation
		Assert.True(Engine.RunUntil(() => on.Contains(false), 600));
		Engine.RunFrames(2);
		// Only effects that are undone at their end are checked here; a refilled gauge or stored
		// key power stays.
		if (endsWithTheEffect) Assert.False(acts());
		Assert.Empty(s.BattleBuffEffectStore.GetBuffList(0));
		Assert.False(BattleTests.Log.Has("[Exception]"));
	}
}
