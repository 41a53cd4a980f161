/*
 * Chooses, for the normal-level CPU, whether to use the item it currently holds. RegisterEvent
 * subscribes to item updates and installs the no-item judge; when this player's item changes, the
 * judge delegate is swapped, after a 2000 ms wait when an item is gained and at once when it
 * becomes 0. IsTryUsingItem first needs the dash or idle animation state and a usable item, then
 * defers to the current delegate. Each per-item judge switches on ThinkLevel, and levels 3 to 9
 * move distance, gauge or angle thresholds; unlisted levels return false. UnregisterEvent
 * unsubscribes and clears the delegate, so later calls return false.
 */
using System;
using System.Threading.Tasks;
using static ChaseGame.GameConstants;
using static PlayerCharaStateKey;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// アイテム使用を考える タイミング ノーマル
/// </summary>
public class CpuThinkUseItemTimingNormal : ACpuThinkUseItemTiming
{
    /// <summary>
    /// Wait in milliseconds before the judge for a newly gained item takes effect; it is per
    /// instance, not a constant.
    /// </summary>
    private int MILI_SECONDS_WAIT_CHANGE_JUDGE_FUNC = 2000;
    
    /// <summary>
    /// アイテムを使うかどうかの数値を判定する関数ポインタ
    /// </summary>
    private Func<IBattlePlayerUnit, CpuTargetAction, Vector3, bool> IsTryUsingItemFunc;
    
    /// <summary>
    /// アイテムを使うかどうかの判定
    /// </summary>
    /// <param name="targetAction">ターゲットの状態</param>
    /// <param name="targetPosition">移動ターゲット</param>
    public override bool IsTryUsingItem(IBattlePlayerUnit target, CpuTargetAction targetAction, Vector3 targetPosition)
    {
        var state = playerUnit.Player.StateBehaviour.Output.animationState;
        var item = gameMainDataStores.ItemDataStore.GetPlayerPossessItem(playerUnit.EntryNumber);
        // && binds tighter than ||, so this rejects when the state is neither dash nor idle, or
        // when the item cannot be used, whichever holds.
        if (state != STATE_HASH_DASH && state != STATE_HASH_IDLE || !playerUnit.PlayerItem.CanUse())
        {
            return false;
        }

        // 関数ポインタ登録されているか
        if (IsTryUsingItemFunc == null)
        {
            // The delegate is null before RegisterEvent and after UnregisterEvent; returning false
            // here keeps the call from throwing.
            return false;
        }
        return IsTryUsingItemFunc(target, targetAction, targetPosition);
    }

    /// <summary>
    /// イベント登録
    /// </summary>
    protected override void RegisterEvent()
    {
        var itemDataStore = gameMainDataStores.ItemDataStore;
        // Subscribed with a method group, so the matching -= in UnregisterEvent removes this same
        // handler.
        itemDataStore.OnPlayerUpdateItem += OnUpdateItem;
        
        // 初回用条件判定関数ポインタ割当
        RenewJudgeFunc(0);
    }

    /// <summary>
    /// イベント解除
    /// </summary>
    protected override void UnregisterEvent()
    {
        var itemDataStore = gameMainDataStores.ItemDataStore;
        itemDataStore.OnPlayerUpdateItem -= OnUpdateItem;
        // Clearing the delegate makes IsTryUsingItem return false until the next registration.
        IsTryUsingItemFunc = null;
    }

    /// <summary>
    /// アイテム更新時にコールされるイベント
    /// </summary>
    private void OnUpdateItem(int entryNumber, int itemId)
    {
        // The event fires for every player's item change; changes for other entry numbers are
        // ignored.
        if (entryNumber != playerUnit.EntryNumber)
        {
            return;
        }

        // The returned task is not awaited, so the handler returns at once and the swap happens
        // later when an item was gained.
        ChangeJudgeFunc(itemId);
    }

    /// <summary>
    /// 条件判定変更関数かのウェイトあり
    /// </summary>
    /// <param name="itemId">変更後のアイテムID</param>
    private async Task ChangeJudgeFunc(int itemId)
    {
        // 取得の場合は少し待つ
        if (itemId != 0)
        {
            // Until this wait ends, the previous judge stays installed, so a freshly picked-up
            // item is not used for about two seconds.
            await Task.Delay(MILI_SECONDS_WAIT_CHANGE_JUDGE_FUNC);
        }
        
        // With itemId 0 no wait happens, so losing an item switches to the matching judge
        // immediately.
        RenewJudgeFunc(itemId);
    }

    /// <summary>
    /// アイテムの条件判定変更関数ポインタ
    /// </summary>
    private void RenewJudgeFunc(int itemId)
    {
        // 関数ポインタ割当
        switch (itemId)
        {
            // スピードアップシューズ
            case (int)ItemType.SpeedupShoes:
                IsTryUsingItemFunc = isTryUsingSpeedUpShoes;
                break;

            // 虎の子ドリンク
            case (int)ItemType.DashDrink:
                IsTryUsingItemFunc = isTryUsingDashDrink;
                break;

            // キーパワー
            case (int)ItemType.KeyPowerBox:
                IsTryUsingItemFunc = isTryUsingKeyPower;
                break;

            // ハイジャンプの羽
            case (int)ItemType.HiJumpFeather:
                IsTryUsingItemFunc = isTryUsingHiJumpFeather;
                break;

            // 煙り玉
            case (int)ItemType.SmokeGenerator:
                IsTryUsingItemFunc = isTryUsingSmokeGenerator;
                break;

            // ステルスポンチョ
            case (int)ItemType.StealthPoncho:
                IsTryUsingItemFunc = isTryUsingStealthPoncho;
                break;

            // ドンガラガッシャン
            case (int)ItemType.PortableWall:
                IsTryUsingItemFunc = isTryUsingWall;
                break;

            // タイマンパワー(毒瓶)
            case (int)ItemType.PoisonBottle:
                IsTryUsingItemFunc = isTryUsingPoisonBottle;
                break;

            // アイテムなし
            case (int)ItemType.NoItem:
                // Gives a judge that always returns false, so the delegate is non-null after any
                // renewal.
                IsTryUsingItemFunc = (x, y, z) => false;
                break;
            
            default:
                // Unknown item IDs are treated like no item and are never used.
                IsTryUsingItemFunc = (x, y, z) => false;
                break;
        }
    }

    /// <summary>
    /// 使うかどうかの判定(スピードアップシューズ)
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <returns>true：使用 false：使用しない</returns>
    private bool isTryUsingSpeedUpShoes(IBattlePlayerUnit target, CpuTargetAction targetAction, Vector3 targetPos)
    {
        // Levels 1 and 2 never use the shoes; higher levels narrow the distance band to the target
        // in which they are used.
        switch (ThinkLevel)
        {
            case 1:
                return false;
            case 2:
                return false;
            case 3:
                // inRange is exclusive at both ends: a target 12 away gives 144, inside (100,
                // 225), so the item is used, while one exactly 10 away gives 100 and is not.
                return inRange(target, 10, 15) || inRange(target, 0, 1);
            case 4:
                return inRange(target, 8, 12) || inRange(target, 0, 1);
            case 5:
                return inRange(target, 0, 10);
            case 6:
                return inRange(target, 0, 8);
            case 7:
                return inRange(target, 1, 7);
            case 8:
                return inRange(target, 2, 7);
            case 9:
                return inRange(target, 3, 6);
            default:
                return false;
        }
    }

    /// <summary>
    /// 使うかどうかの判定(虎の子ドリンク)
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <returns>true：使用 false：使用しない</returns>
    private bool isTryUsingDashDrink(IBattlePlayerUnit target, CpuTargetAction targetAction, Vector3 targetPos)
    {
        // Lower levels drink when the dash gauge rate is low; from level 7 the gauge limit stays
        // at 5 and the target must also be outside 2, 3 or 5.
        switch (ThinkLevel)
        {
            case 1:
                return false;
            case 2:
                return false;
            case 3:
                // isDashGaugeRate is inclusive, so a rate of exactly 0 or exactly 40 both pass.
                return isDashGaugeRate(0, 40);
            case 4:
                return isDashGaugeRate(0, 30);
            case 5:
                return isDashGaugeRate(0, 20);
            case 6:
                return isDashGaugeRate(0, 10);
            case 7:
                return isDashGaugeRate(0, 5) && !InRange(target, 0, 2);
            case 8:
                return isDashGaugeRate(0, 5) && !InRange(target, 0, 3);
            case 9:
                return isDashGaugeRate(0, 5) && !InRange(target, 0, 5);
            default:
                return false;
        }
    }

    /// <summary>
    /// 使うかどうかの判定(キーパワー)
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <returns>true：使用 false：使用しない</returns>
    private bool isTryUsingKeyPower(IBattlePlayerUnit target, CpuTargetAction targetAction, Vector3 targetPos)
    {
        // キーパワー値MAX超過時
        if (isMaxFriendsTeamKeyPower())
        {
            // Checked before the level switch, so an over-max team key power triggers use at every
            // level and for every target action, including levels 1 and 2.
            return true;
        }

        // 充電地点へ向かっていない場合は使用しない
        if (targetAction != CpuTargetAction.TO_HITO_COLLECT_CHARGE)
        {
            // Otherwise the item is only considered while heading to a charge point.
            return false;
        }

        // The charge-point radius shrinks from 10 at level 3 to 2 at levels 8 and 9, where the
        // target must also be outside 5 or 10.
        switch (ThinkLevel)
        {
            case 1:
                return false;
            case 2:
                return false;
            case 3:
                return isNearChargePoint(0, 10);
            case 4:
                return isNearChargePoint(0, 8);
            case 5:
                return isNearChargePoint(0, 6);
            case 6:
                return isNearChargePoint(0, 4);
            case 7:
                return isNearChargePoint(0, 3);
            case 8:
                return isNearChargePoint(0, 2) && !InRange(target, 0, 5);
            case 9:
                return isNearChargePoint(0, 2) && !InRange(target, 0, 10);
            default:
                return false;
        }
    }

    /// <summary>
    /// 使うかどうかの判定(ハイジャンプの羽)
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <returns>true：使用 false：使用しない</returns>
    private bool isTryUsingHiJumpFeather(IBattlePlayerUnit target, CpuTargetAction targetAction, Vector3 targetPos)
    {
        // Each level needs the target within a radius that shrinks from 12 to 6 and a wall check
        // toward the move target with 2f.
        switch (ThinkLevel)
        {
            case 1:
                return false;
            case 2:
                return false;
            case 3:
                return InRange(target, 0, 12) && IsWallInSight(targetPos, 2f);
            case 4:
                return InRange(target, 0, 11) && IsWallInSight(targetPos, 2f);
            case 5:
                return InRange(target, 0, 10) && IsWallInSight(targetPos, 2f);
            case 6:
                return InRange(target, 0, 9) && IsWallInSight(targetPos, 2f);
            case 7:
                return InRange(target, 0, 8) && IsWallInSight(targetPos, 2f);
            case 8:
                return InRange(target, 0, 7) && IsWallInSight(targetPos, 2f);
            case 9:
                return InRange(target, 0, 6) && IsWallInSight(targetPos, 2f);
            default:
                return false;
        }
    }

    /// <summary>
    /// 使うかどうかの判定(煙り玉)
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <returns>true：使用 false：使用しない</returns>
    private bool isTryUsingSmokeGenerator(IBattlePlayerUnit target, CpuTargetAction targetAction, Vector3 targetPos)
    {
        // The radius grows from 2 to 5 with level; levels 7 to 9 keep 5 and add a wall check
        // against the target.
        switch (ThinkLevel)
        {
            case 1:
                return false;
            case 2:
                return false;
            case 3:
                return InRange(target, 0, 2);
            case 4:
                return InRange(target, 0, 3);
            case 5:
                return InRange(target, 0, 4);
            case 6:
                return InRange(target, 0, 5);
            case 7:
                return InRange(target, 0, 5) && IsWallInSight(target);
            case 8:
                return InRange(target, 0, 5) && IsWallInSight(target);
            case 9:
                return InRange(target, 0, 5) && IsWallInSight(target);
            default:
                return false;
        }
    }

    /// <summary>
    /// 使うかどうかの判定(ドンガラガッシャン)
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <returns>true：使用 false：使用しない</returns>
    private bool isTryUsingWall(IBattlePlayerUnit target, CpuTargetAction targetAction, Vector3 targetPos)
    {
        // A null target returns false before the vector lookup that reads its entry number.
        if (target == null)
        {
            return false;
        }

        // The vector is looked up with the target's entry number first and this unit's second;
        // levels 7 to 9 test it against this unit's forward direction for 0 to 30.
        var vec = situationData.GetCharaToCharaVectores(target.EntryNumber, playerUnit.EntryNumber);
        switch (ThinkLevel)
        {
            case 1:
                return false;
            case 2:
                return false;
            case 3:
                return InRange(target, 0, 2);
            case 4:
                return InRange(target, 0, 3);
            case 5:
                return InRange(target, 0, 4);
            case 6:
                return InRange(target, 0, 5);
            case 7:
                // From level 7 the distance limit shrinks, 5 to 4.5 to 4, while the angle window
                // stays at 0 to 30.
                return InRange(target, 0, 5) && InRangeAngler(playerUnit.Rigidbody.transform.forward, vec, 0, 30);
            case 8:
                return InRange(target, 0, 4.5f) && InRangeAngler(playerUnit.Rigidbody.transform.forward, vec, 0, 30);
            case 9:
                return InRange(target, 0, 4.0f) && InRangeAngler(playerUnit.Rigidbody.transform.forward, vec, 0, 30);
            default:
                return false;
        }
    }

    /// <summary>
    /// 使うかどうかの判定(ステルスポンチョ)
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <returns>true：使用 false：使用しない</returns>
    private bool isTryUsingStealthPoncho(IBattlePlayerUnit target, CpuTargetAction targetAction, Vector3 targetPos)
    {
        // Up to level 6 only a distance band to the target decides; level 6 also needs the target
        // at least 5 away.
        switch (ThinkLevel)
        {
            case 1:
                return false;
            case 2:
                return false;
            case 3:
                return InRange(target, 0, 5);
            case 4:
                return InRange(target, 0, 7);
            case 5:
                return InRange(target, 0, 10);
            case 6:
                return InRange(target, 5, 12);
            case 7:
                // && binds tighter than ||, so being within 3 of a charge point alone is enough,
                // even with no target.
                return InRange(target, 5, 14) && IsWallInSight(target) || isNearChargePoint(0, 3);
            case 8:
                return InRange(target, 5, 17) && IsWallInSight(target) || isNearChargePoint(0, 3);
            case 9:
                return InRange(target, 5, 20) && IsWallInSight(target) || isNearChargePoint(0, 3);
            default:
                return false;
        }
    }

    /// <summary>
    /// 使うかどうかの判定(タイマンパワー(毒瓶))
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <returns>true：使用 false：使用しない</returns>
    private bool isTryUsingPoisonBottle(IBattlePlayerUnit target, CpuTargetAction targetAction, Vector3 targetPos)
    {
        // Levels 1 and 2 use the bottle as soon as the state and item checks allow.
        switch (ThinkLevel)
        {
            case 1:
                return true;
            case 2:
                return true;
            case 3:
                // From level 3 the bottle is used with no target or a target farther than 10, 15,
                // 20 or 25 and under 100.
                return target == null || inRange(target, 10, 100);
            case 4:
                return target == null || inRange(target, 15, 100);
            case 5:
                return target == null || inRange(target, 20, 100);
            case 6:
                return target == null || inRange(target, 25, 100);
            case 7:
            case 8:
            case 9:
                // ターゲットがいないかターゲットと距離が25m以上、かつチャージ地点への移動中・チャージ待ちではない．
                if ((target == null || inRange(target, 25, 100)) && targetAction != CpuTargetAction.TO_HITO_COLLECT_CHARGE && targetAction != CpuTargetAction.TO_HITO_COLLECT_WAIT_CHARGE)
                {
                    return true;
                }
                return false;
                
            default:
                return false;
        }
    }
    
    /// <summary>
    /// 《判定関数》ターゲットが指定した範囲内かどうか
    /// </summary>
    /// <returns>true : 範囲に入っている false : 範囲外</returns>
    private bool inRange(IBattlePlayerUnit target, float MinDistance, float MaxDistance)
    {
        // A null target is never in range, which is why the poison-bottle judge tests null on its
        // own first.
        if (target == null)
        {
            return false;
        }
        var sqrDis = situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber, target.EntryNumber);
        // Compares squared values with strict bounds; with min 0 a target at the exact same spot
        // (0) is out of range.
        return MinDistance * MinDistance < sqrDis && sqrDis < MaxDistance * MaxDistance;
    }

    /// <summary>
    /// 《判定関数》現在のダッシュゲージが指定範囲なのか？
    /// </summary>
    private bool isDashGaugeRate(float min, float max)
    {
        var rate = gameMainDataStores.RuleJudgements.DashGauge.GaugeRate(playerUnit.EntryNumber);
        // Both ends are inclusive, unlike inRange.
        return min <= rate && rate <= max;
    }

    /// <summary>
    /// 近くにチャージポイントがあるか
    /// </summary>
    /// <param name="min">最小距離</param>
    /// <param name="max">最大距離</param>
    bool isNearChargePoint(float min, float max)
    {
        // Bounds are squared once so every charge point can be compared with the squared distance;
        // max 3 becomes 9 and a point exactly 3 away counts.
        min *= min;
        max *= max;
        
        foreach (var chargePoint in gameMainDataStores.SyncStageObjects.ChargePoints)
        {
            var sqrDis = situationData.GetSqrDistanceBwCharaAndChargePoint(playerUnit.EntryNumber, chargePoint.Id);
            if (min <= sqrDis && sqrDis <= max)
            {
                // Stops at the first charge point in the band; with no charge points the result is
                // false.
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// キーパワー値がMAX値に到達しているかどうか
    /// </summary>
    bool isMaxFriendsTeamKeyPower()
    {
        // Anything other than TeamA is mapped to TeamB.
        var team = playerUnit.TeamMember.Team == BattleTeamDefs.EntryTeam.TeamA
            ? BattleTeamDefs.EntryTeam.TeamA
            : BattleTeamDefs.EntryTeam.TeamB;
        // Key power is read for this unit's team, with anything other than TeamA read as TeamB.
        var keyPower = gameMainDataStores.MasterKeyStore.MasterKeyPower(team);
        const float maxKeyPower = 999f;
        // Strictly greater, so a value of exactly 999 does not trigger use.
        return keyPower > maxKeyPower;
    }

    /// <summary>
    /// ターゲット変更
    /// </summary>
    /// <param name="cpuTargetAction">ターゲット</param>
    /// <param name="inSightEnemyList">視界にいるターゲットリスト</param>
    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction,
        List<IBattlePlayerUnit> inSightEnemyList)
    {
        // Always returns the same action, whatever target or enemies are passed.
        return CpuTargetAction.TO_HITO_COLLECT_CHECK;
    }
}
