// Items and results in the battle: an item from the stage's box used with the item key, and the fixed result's numbers.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleItemTests
{
	[Fact]
	public void ItemFromTheBoxIsPickedUpAndUsedWithTheSkillKey()
	{
		var log = new List<string>();
		var main = BattleTests.Battle();
		var s = main.Stores;
		s.ItemDataStore.OnChangeEffect += (en, id, on) => log.Add($"{en} {id} {on}");
		main.Root.BattlePlayerUnits[0].Rigidbody.position = new Vector3(0, 0, -15);
		Engine.RunFrames(3);
		int item = s.ItemDataStore.GetPlayerPossessItem(0);
		Assert.Equal((int)ChaseGame.GameConstants.ItemType.KeyPowerBox, item);	// the stage's one box holds the match selection's first item, the confirmed key power box
		Engine.PressKey(KeyCode.X, 2);
		Engine.RunFrames(3);
		Assert.Equal(0, s.ItemDataStore.GetPlayerPossessItem(0));
		Assert.Contains($"0 {item} True", log);
	}

	[Fact]
	public void ResultCarriesWhatEachPlayerDid()
	{
		var main = BattleTests.Battle();
		var s = main.Stores;
		s.SyncStageObjects.CpuManager.FinalizeMng();	// the COM seats stand still
		s.ItemDataStore.SetPlayerPossessItem(0, (int)ChaseGame.GameConstants.ItemType.KeyPowerBox);
		Engine.PressKey(KeyCode.X, 2);
		Engine.RunFrames(3);
		main.Root.BattlePlayerUnits[0].Rigidbody.position = new Vector3(15, 0, 0);	// to the charge point: the run distance counts the move
		Engine.RunFrames(2);
		Engine.PressKey(KeyCode.C, 2);
		Assert.True(Engine.RunUntil(() => s.PlayerKeyPowerStore.IsCharging(0), 10));
		Assert.True(Engine.RunUntil(() => !s.PlayerKeyPowerStore.IsCharging(0), 6000));	// the charge ticks in real time
		s.RespawnStore.ServerEntried(3, 0);	// a down, as an attack's hit enters it
		IResultInfo result = null;
		s.ResultInfoStore.OnFixResultInfo += r => result = r;
		s.BattleTimerStore.SetSakasamaTimer(2);
		Assert.True(Engine.RunUntil(() => main.IsFinished, 600));
		Assert.False(BattleTests.Log.Has("[Exception]"));
		var p = result.ResultPlayerInfoList;
		Assert.True(p[0].RunDistance > 0 && p[0].ChargedKeyPower > 0 && p[0].DownCount == 1, $"{p[0].RunDistance} {p[0].ChargedKeyPower} {p[0].DownCount}");
		Assert.Equal(1, p[3].KillGetterCount);
		Assert.True(p[1].RunDistance == 0 && p[1].ChargedKeyPower == 0 && p[1].DownCount == 0);
	}
}
