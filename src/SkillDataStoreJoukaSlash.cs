/*
 * Passes the slash skill's Prepare, Activate and Deactivate calls to JoukaSlashDataStore on
 * SyncStageObjects, first finding the activator's unit by entry number. Prepare sends the unit's
 * transform and weapon attach point on any caller. Activate sends the unit's Rigidbody only when
 * isServer is true. Deactivate and DeactivateAll work by skill AID alone.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>ごろてふ参加スラッシュのデータストア</summary>
public class SkillDataStoreJoukaSlash : System.IDisposable
{
    /// <summary>ゲームメインデータストア</summary>
    IGameMainDataStores gameMainDataStores;

    /// <summary>コンストラクター</summary>
    public SkillDataStoreJoukaSlash(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        // Init is called in the constructor, before any Prepare or Activate is forwarded.
        gameMainDataStores.SyncStageObjects.JoukaSlashDataStore.Init(iGMDS);
    }

    /// <summary>ゲームオブジェクト開放</summary>
    public void Dispose()
    {
        gameMainDataStores = null;
    }

    public void Prepare(int aId, int actEntryNumber)
    {
        var unit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.FirstOrDefault(x => x != null && x.EntryNumber == actEntryNumber);
        // A missing unit or player makes Prepare a no-op.
        if (unit == null || unit.Player == null)
            return;
        gameMainDataStores.SyncStageObjects.JoukaSlashDataStore.Prepare(aId, unit.Rigidbody.transform, unit.Player.WeaponEffectAttachPoint);
    }

    /// <summary>コア発動開始:serverのみ実行されます</summary>
    /// <param name="actEntryNumber">プレイヤーのENTRY_NUMBER</param>
    public void Activate(int activeSkillId, int actEntryNumber, IPlayerSkill playerSkill, bool isServer)
    {

        // Clients return without doing anything; playerSkill is not used.
        if (isServer)
        {
            // Looks the unit up by entry number, skipping null slots in the array.
            var unit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.FirstOrDefault(x => x != null && x.EntryNumber == actEntryNumber);
            gameMainDataStores.SyncStageObjects.JoukaSlashDataStore.Activate(activeSkillId, actEntryNumber, unit.Rigidbody);
        }
    }

    /// <summary>コア発動終了</summary>
    /// <param name="aId">スキルのAID</param>
    public void Deactivate(int aId)
    {
        // Ends only the instance with this AID; DeactivateAll ends every instance.
        gameMainDataStores.SyncStageObjects.JoukaSlashDataStore.Deactivate(aId);
    }

    /// <summary>全てのコア発動終了</summary>
    public void DeactivateAll()
    {
        gameMainDataStores.SyncStageObjects.JoukaSlashDataStore.DeactivateAll();
    }
}
