/*
 * Passes a skill's activation and deactivation, by entry number, to BotanEquipGhostDataStore on
 * SyncStageObjects, which does the actual work. This class only holds the data-store reference,
 * and Dispose drops it.
 */
using System;
using UnityEngine;

public class SkillDataStoreBotanEquipGhost : System.IDisposable
{
    /// <summary>ゲームメインデータストア</summary>
    IGameMainDataStores gameMainDataStores;

    /// <summary>コンストラクター</summary>
    public SkillDataStoreBotanEquipGhost(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        // Init is called in the constructor, before any Activate or Deactivate can be forwarded.
        gameMainDataStores.SyncStageObjects.BotanEquipGhostDataStore.Init(iGMDS);
    }

    public void Activate(int actEntryNumber, IPlayerSkill playerSkill, bool isServer)
    {
        // Only the entry number is passed on; playerSkill and isServer are not used.
        gameMainDataStores.SyncStageObjects.BotanEquipGhostDataStore.Activate(actEntryNumber);
    }

    /// <param name="actEntryNumber">プレイヤーのENTRY_NUMBER</param>
    public void Deactivate(int actEntryNumber)
    {
        gameMainDataStores.SyncStageObjects.BotanEquipGhostDataStore.Deactivate(actEntryNumber);
    }

    /// <summary>ゲームオブジェクト開放</summary>
    public void Dispose()
    {
        gameMainDataStores = null;
    }
}
