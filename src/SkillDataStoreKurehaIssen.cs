/*
 * Forwards the skill's activation, on the server only, to KurehaIssenDataStore on SyncStageObjects
 * with the skill level and the activator's entry number and Rigidbody. The constructor passes both
 * the game data stores and the given ISkillDataStore to that store's Init. Dispose only drops this
 * class's reference.
 */
using System;
using UnityEngine;


/// <summary>ごろてふ参加スラッシュのデータストア</summary>
public class SkillDataStoreKurehaIssen : System.IDisposable
{
    /// <summary>ゲームメインデータストア</summary>
    IGameMainDataStores gameMainDataStores;

    /// <summary>コンストラクター</summary>
    public SkillDataStoreKurehaIssen(IGameMainDataStores iGMDS, ISkillDataStore iSDS)
    {
        gameMainDataStores = iGMDS;
        gameMainDataStores.SyncStageObjects.KurehaIssenDataStore.Init(gameMainDataStores, iSDS);
    }

    /// <summary>ゲームオブジェクト開放</summary>
    public void Dispose()
    {
        gameMainDataStores = null;
    }

    /// <summary>発動</summary>
    /// <param name="actEntryNumber">プレイヤーのENTRY_NUMBER</param>
    public void Activate(int actEntryNumber, IPlayerSkill playerSkill, bool isServer)
    {
        // Clients return here; activateEffect checks isServer again, so its body always runs once
        // it is reached.
        if (!isServer) return;
        activateEffect(actEntryNumber, playerSkill, isServer);
    }

    /// <summary>コア発動何回目</summary>
    /// <param name="actEntryNumber">プレイヤーのENTRY_NUMBER</param>
    void activateEffect(int actEntryNumber, IPlayerSkill playerSkill, bool isServer)
    {
        if (isServer)
        {
            // The array position is taken to be the entry number; the data store receives the
            // unit's own EntryNumber.
            IBattlePlayerUnit actUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[actEntryNumber];
            gameMainDataStores.SyncStageObjects.KurehaIssenDataStore.Activate(playerSkill.SkillLevel, actUnit.EntryNumber, actUnit.Rigidbody);
        }
    }
}
