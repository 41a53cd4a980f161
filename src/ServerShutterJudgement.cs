/*
 * Handles shutters on the server. A Getter touching a shutter that is neither closed nor crashed
 * triggers ServerStay, and closes it when their action button is on. Attacks on a closed shutter
 * add damage until it breaks, and a closing shutter that catches a Getter credits a hit to whoever
 * triggered it. Each player's damage-up state comes from gimmick buff events of the battle buff
 * effect store, subscribed in the constructor and removed in Dispose. Closes and crushes are
 * announced through OnCloseShutter and OnCrushShutter, and counts are pushed into the shutter
 * store.
 */
using ChaseGame;
using UnityEngine;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

/// <summary>
/// サーバー側のシャッター判定
/// </summary>
public class ServerShutterJudgement : IShutterJudgement
{
    /// <summary>ゲームメインデータストアたち</summary>
    private IGameMainDataStores gameMainDataStores;

    private ByPlayer[] byPlayer;

    #region IShutterJudgementの実装
    /// <summary>
    /// シャッターを閉めた時の処理
    /// </summary>
    public System.Action<int, ISwitchedShutter> OnCloseShutter { get; set; }

    /// <summary>
    /// シャッターを壊した時の処理
    /// </summary>
    public System.Action<int, ISwitchedShutter> OnCrushShutter { get; set; }
    #endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="iGMDS">ゲームメインデータストアたち</param>
    public ServerShutterJudgement(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;

        // Six slots, indexed by entry number. Gimmick buffs for targets outside 0..5 are dropped.
        byPlayer = new ByPlayer[6];
        for (int i = 0; i < byPlayer.Length; ++i)
        {
            byPlayer[i] = new ByPlayer();
        }

        var dataStore = gameMainDataStores.BattleBuffEffectStore;
        // The handler is appended by reading the delegate, adding to it and assigning it back, so
        // other subscribers remain. Dispose removes it the same way.
        dataStore.OnChangeGimmickBuff = dataStore.OnChangeGimmickBuff
            + OnChangeGimmickBuff;
    }

    #region IDisposable Support
    /// <summary>
    /// Dispose処理
    /// </summary>
    public void Dispose()
    {
        var dataStore = gameMainDataStores.BattleBuffEffectStore;
        dataStore.OnChangeGimmickBuff = dataStore.OnChangeGimmickBuff
            - OnChangeGimmickBuff;

        byPlayer = null;
        gameMainDataStores = null;
    }
    #endregion

    /// <summary>
    /// 触れているか
    /// </summary>
    public void StayCheck(int entryNumber, ISwitchedShutter shutter)
    {
        // Closed and crashed shutters ignore contact. Only other states go on to the role check.
        if (shutter.ShutterState == ISwitchedShutter.State.Closed
            || shutter.ShutterState == ISwitchedShutter.State.Crashed) return;

        if (gameMainDataStores.BattleTeamStore.Member(entryNumber).Role == ChaseGame.GameConstants.Role.Getter)
        {
            shutter.ServerStay();
            // IsActionbuttonOns is indexed by entry number. With the button on, the shutter closes
            // and the closer is reported in the same call.
            if (gameMainDataStores.ShutterStore.IsActionbuttonOns[entryNumber])
            {
                shutter.ServerClose(entryNumber);
                OnCloseShutter?.Invoke(entryNumber,shutter);
            }
        }
    }

    /// <summary>
    /// 攻撃されたか
    /// </summary>
    public bool AttackCheck(int attackerEntryNumber,ISwitchedShutter shutter)
    {
        // シャッターが閉まってなかったら攻撃無効
        if (shutter.ShutterState != ISwitchedShutter.State.Closed) return false;

        // ダメージアップによって必要な攻撃回数を減らす
        bool up = byPlayer == null ? false : byPlayer[attackerEntryNumber].IsDamageUp;
        // up is true when either the skill or the ability SHUTTER_DAMAGE_UP buff is active for the
        // attacker. A true return from ServerAddDamage marks the crush, which both raises
        // OnCrushShutter and adds to the destroy count.
        if (shutter.ServerAddDamage(attackerEntryNumber,up))
        {
            // 壊しのカウント増加
            OnCrushShutter?.Invoke(attackerEntryNumber,shutter);
            // ドロップの実体生成がクライアント側に依存しているので
            // 全クライアントに送りたい
            gameMainDataStores.ShutterStore.ServerAddDestroyCount(attackerEntryNumber);
        }

        // Any hit on a closed shutter returns true, whether or not it broke the shutter. False
        // means only that the shutter was not closed.
        return true;
    }

    /// <summary>
    /// 閉まる衝撃のチェック
    /// </summary>
    /// <param name="wakeupEntryNumber">起こした人</param>
    /// <param name="sufferEntryNumber">被害受けた人</param>
    public bool CloseShockCheck(int wakeupEntryNumber, int sufferEntryNumber)
    {
        // The hit counts only when the member caught is a Getter, and it is credited to
        // wakeupEntryNumber, not to the sufferer.
        if (gameMainDataStores.BattleTeamStore.Member(sufferEntryNumber).Role == ChaseGame.GameConstants.Role.Getter)
        {
            gameMainDataStores.ShutterStore.ServerAddHitCount(wakeupEntryNumber);
            return true;
        }
        return false;
    }

    public void OnChangeGimmickBuff(
        BattleBuffConstants.BuffSource source, BattleBuffConstants.EffectGimmickType type, int target, float val)
    {
        // The range check keeps negative or oversized targets out of the six-slot array.
        if (0 <= target && target < byPlayer.Length)
        {
            byPlayer[target].RenewEffect(source, type, val);
        }
    }

    private class ByPlayer
    {
        /// <summary>能力によるシャッター壊しへの被ダメージ増加中か</summary>
        private bool damageUpToShutterByAbility;

        /// <summary>スキルによるシャッター壊しへの被ダメージ増加中か</summary>
        private bool damageUpToShutterBySkill;

        public bool IsDamageUp
        {
            get
            {
                // Either source alone turns damage-up on; both must end for it to turn off.
                return damageUpToShutterByAbility || damageUpToShutterBySkill;
            }
        }

        public ByPlayer()
        {
            damageUpToShutterByAbility = false;
            damageUpToShutterBySkill = false;
        }

        public void RenewEffect(
            BattleBuffConstants.BuffSource source, BattleBuffConstants.EffectGimmickType type, float val)
        {
            // Only SHUTTER_DAMAGE_UP is handled. Other gimmick types leave the flags untouched.
            switch (type)
            {
                case BattleBuffConstants.EffectGimmickType.SHUTTER_DAMAGE_UP:
                    switch (source)
                    {
                        case BattleBuffConstants.BuffSource.SKILL:
                            // Any positive value turns the flag on and zero or below turns it off,
                            // so the amount itself is not used. For example, val 0.5 and val 3 act
                            // alike.
                            damageUpToShutterBySkill = val > 0f;
                            break;
                        case BattleBuffConstants.BuffSource.ABILITY:
                            damageUpToShutterByAbility = val > 0f;
                            break;
                        default:
                            // Sources other than SKILL and ABILITY are logged as an error and
                            // leave both flags as they were.
                            Debug.LogError($"{source}では{type}効果が適用できません");
                            break;
                    }
                    break;
            }
        }
    }
}
