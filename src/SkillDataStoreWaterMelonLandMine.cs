/*
 * Server-side front for the watermelon land mine skill: it initialises the shared data store and
 * forwards mine activation and removal of all mines.
 */
using System;
using UnityEngine;

public class SkillDataStoreWaterMelonLandMine : IDisposable
{
    private IGameMainDataStores gameMainDataStores;

    public SkillDataStoreWaterMelonLandMine(IGameMainDataStores iGMDS)
    {
        this.gameMainDataStores = iGMDS;
        this.gameMainDataStores.SyncStageObjects.WaterMelonLandMineDataStore.Init(iGMDS);
    }

    public void Activate(int actEntryNumber, IPlayerSkill playerSkill, bool isServer)
    {
        if (isServer)
        {
            var actPlayer = this.gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[actEntryNumber];
            // The mine is placed from the acting player's own rigidbody, at the skill's level.
            this.gameMainDataStores.SyncStageObjects.WaterMelonLandMineDataStore.Activate(playerSkill.SkillLevel, actPlayer.EntryNumber, actPlayer.Rigidbody);
        }
    }

    public void DeactivateAll()
    {
        // This checks the stores' own server flag, while Activate relies on the caller's argument.
        if (this.gameMainDataStores.IsServer)
        {
            this.gameMainDataStores.SyncStageObjects.WaterMelonLandMineDataStore.DeactivateAll();
        }
    }

    public void Dispose()
    {
        this.gameMainDataStores = null;
    }
}
