/*
 * On activation, finds every opponent of the activator that is not down and is within HIT_RANGE on
 * the horizontal plane, skipping units with IsMetamorphKeyPower. For each hit, the server calls
 * SetPlayerPossessItem for that player with the activator as source. Every caller plays the hit
 * effect and raises OnHit with (actor, target).
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>ワクワクアルケミー</summary>
public class SkillDataStoreMarariyaWakuwakuAlchemy : System.IDisposable
{
    /// <summary>判定に使うレンジ</summary>
    const float HIT_RANGE = 20f;

    /// <summary>ゲームメインデータストア</summary>
    IGameMainDataStores gameMainDataStores;

    /// <summary>プレイヤーヒット時イベントハンドラー</summary>
    public Action<int, int> OnHit { get; set; }

    /// <summary>コンストラクター</summary>
    public SkillDataStoreMarariyaWakuwakuAlchemy(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
    }

    /// <summary>ゲームオブジェクト開放</summary>
    public void Dispose()
    {
        gameMainDataStores = null;
    }

    /// <summary>コア発動</summary>
    public void Activate(int actEntryNumber, IPlayerSkill playerSkill, bool isServer)
    {

        // Missing stores, or an activator that cannot be found, make the call a no-op.
        if (gameMainDataStores == null || gameMainDataStores.BattlePlayerUnitRoot == null)
            return;

        IItemDataStore itemDataStore = gameMainDataStores.ItemDataStore;

        if (itemDataStore == null)
            return;

        IBattlePlayerUnitRoot BPUR = gameMainDataStores.BattlePlayerUnitRoot;

        IBattlePlayerUnit actUnit = BPUR.BattlePlayerUnits.FirstOrDefault(x => x != null && x.EntryNumber == actEntryNumber);

        if (actUnit == null)
            return;

        foreach (var Enemy in BPUR.BattlePlayerUnits.Where(x => x != null && x.TeamMember.Team != actUnit.TeamMember.Team && !x.TeamMember.IsDown))
        {
            var pos = Enemy.Rigidbody.position - actUnit.Rigidbody.position;
            // Height is ignored. An enemy 12 units to the side, 16 ahead and 10 above is at 20,
            // which is not below 20, so it is missed.
            pos.y = 0;
            if (pos.magnitude < HIT_RANGE && !Enemy.Player.IsMetamorphKeyPower)
            {
                // Only the server changes item possession; the effect and OnHit still run on
                // clients.
                if (isServer)
                {
                    itemDataStore.SetPlayerPossessItem(Enemy.EntryNumber, 9, actEntryNumber);
                }
                Enemy.Player?.PlaySkillHitEffect(ChaseGame.GameConstants.SkillType.MarariyaWakuwakuAlchemy);

                OnHit?.Invoke(actEntryNumber, Enemy.EntryNumber);
            }
        }
    }
}
