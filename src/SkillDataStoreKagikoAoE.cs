/*
 * Forwards the AoE skill's activation to KagikoAoEDataStore on SyncStageObjects, on the server
 * only, with the skill level and the activator's entry number and Rigidbody. The data store is
 * initialised in the constructor; this class holds no other state and has no Dispose.
 */
using UnityEngine;

/// <summary>ゆるみ我慢のデータストア</summary>
public class SkillDataStoreKagikoAoE
{
    /// <summary>ゲームメインデータストア</summary>
    IGameMainDataStores gameMainDataStores;

    /// <summary>コンストラクター</summary>
    public SkillDataStoreKagikoAoE(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        gameMainDataStores.SyncStageObjects.KagikoAoEDataStore.Init();
    }

    /// <summary>コア発動開始</summary>
    /// <param name="actEntryNumber">プレイヤーのENTRY_NUMBER</param>
    public void Activate(int actEntryNumber, IPlayerSkill playerSkill, bool isServer)
    {

        // Clients stop here, so activateEffect only ever runs with isServer true.
        if (!isServer) return;
        activateEffect(actEntryNumber, playerSkill, isServer);
    }

    /// <summary>コア発動何回目</summary>
    /// <param name="actEntryNumber">プレイヤーのENTRY_NUMBER</param>
    void activateEffect(int actEntryNumber, IPlayerSkill playerSkill, bool isServer)
    {
        if (isServer)
        {
            // The array is indexed directly by entry number, so array position must match entry
            // number.
            IBattlePlayerUnit actUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[actEntryNumber];
            gameMainDataStores.SyncStageObjects.KagikoAoEDataStore.ActivateEffect(playerSkill.SkillLevel, actUnit.EntryNumber, actUnit.Rigidbody);
        }
    }
}
