/*
 * Applies stuns on the server and keeps per-player stun modifiers fed by stun buff events from the
 * battle buff effect store. SkillStun, ShutterStun and ItemStun choose a base duration and all
 * funnel into Stun. Stun skips out-of-range entries, and swaps the stun for an ItemDashDrink
 * effect when any source grants immunity. Otherwise it subtracts the stored Sakasama key power
 * amount, scales the duration by the clamped rate, and requests the stun on the player object when
 * one exists. Each ByPlayer keeps separate skill, ability and item buffers that are summed or
 * OR-ed on read, so one source ending does not cancel another.
 */
using System;
using UnityEngine;

using ChaseGame;
using static ChaseGame.GameConstants;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

/// <summary>
/// サーバー側のスタン判定
/// </summary>
public class ServerStunJudgement : IStunJudgement
{
    /// <summary>ゲームメインデータストアたち</summary>
    private IGameMainDataStores gameMainDataStores;

    /// <summary>プレイヤー別の効果保持バッファ</summary>
    private ByPlayer[] byPlayers;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="iGMDS">ゲームメインデータストアたち</param>
    public ServerStunJudgement(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        // Six slots, indexed by entry number. Stun checks bounds, but ShutterStun and
        // SakasamaStunKeyReduceRate index directly, so their entry numbers must be 0..5.
        byPlayers = new ByPlayer[6];
        for (int i = 0; i < byPlayers.Length; ++i)
        {
            byPlayers[i] = new ByPlayer();
        }

        var dataStore = gameMainDataStores.BattleBuffEffectStore;
        // The handler is appended by reading the delegate, adding to it and assigning it back, so
        // other subscribers remain. Dispose removes it the same way.
        dataStore.OnChangeStunBuff = dataStore.OnChangeStunBuff
            + OnChangeStunBuff;
    }

    #region IDisposable Support
    /// <summary>
    /// Dispose処理
    /// </summary>
    public void Dispose()
    {
        // byPlayers is cleared first, and OnChangeStunBuff checks it for null, so a buff event
        // arriving during teardown is ignored.
        byPlayers = null;

        var dataStore = gameMainDataStores.BattleBuffEffectStore;
        dataStore.OnChangeStunBuff = dataStore.OnChangeStunBuff
            - OnChangeStunBuff;

        gameMainDataStores = null;
    }
    #endregion

    /// <summary>
    /// 当たり判定
    /// </summary>
    /// <param name="entryNumber">エントリー番号</param>
    /// <param name="team">チーム</param>
    /// <returns></returns>
    public bool CheckHit(int entryNumber, BattleTeamDefs.EntryTeam team)
    {
        var bt = gameMainDataStores.BattleTeamStore.Member(entryNumber);
        // A hit counts only across teams; an entry on the same team as team yields false.
        return bt.Team != team;
    }

    /// <summary>
    /// スキルスタン
    /// </summary>
    public void SkillStun(int actEntryNumber, int entryNumber, SkillType skillType)
    {
        // Skill types not listed keep the default of 1 second. PineBomb gets 4 s and KurehaIssen
        // 2.5 s, before Stun applies the rate.
        float stunTime = 1f;
        switch (skillType)
        {
            case SkillType.PineBomb:
                stunTime = 4f;
                break;
            case SkillType.KurehaIssen:
                stunTime = 2.5f;
                break;
            default:
                break;
        }
        Stun(actEntryNumber, entryNumber, stunTime);
    }

    /// <summary>
    /// シャッタースタン
    /// </summary>
    public void ShutterStun(int actEntryNumber, int effectEntryNumber)
    {
        float stunTime = 2.5f;
        // The extra time comes from the attacker's buffs, not the victim's. For example, 2.5 + 0.5
        // = 3 s, which Stun then multiplies by the victim's rate.
        float extra = byPlayers[actEntryNumber].ExtraShutterStunTime;
        Stun(actEntryNumber, effectEntryNumber, stunTime + extra);
    }

    /// <summary>
    /// アイテムスタン
    /// </summary>
    public void ItemStun(int? senderEntryNumber, ItemType itemType, int entryNumber)
    {
        float stunTime = 2.5f;
        // Only PoisonBottle stuns, for 1.5 s. Every other item type passes 0 s, which still goes
        // through Stun and so still applies immunity, key power loss and OnSuffer.
        if (itemType == ItemType.PoisonBottle)
        {
            stunTime = 1.5f;
        }
        else
        {
            stunTime = 0f;
        }
        // Without a sender, the victim is passed as the actor and is recorded as the cause of the
        // stun.
        Stun(senderEntryNumber.HasValue ? senderEntryNumber.Value : entryNumber, entryNumber, stunTime);
    }

    /// <summary>
    /// スタンをさせます
    /// </summary>
    /// <param name="actEntryNumber">スタンさせた側のエントリー番号(人がさせたんじゃない場合は-1を入れて下さい)</param>
    /// <param name="entryNumber"></param>
    /// <param name="stunTime"></param>
    public void Stun(int actEntryNumber, int entryNumber, float stunTime)
    {
        IBattlePlayerUnit[] players = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;

        // Negative entries, and entries beyond either the unit array or the six buffer slots, are
        // dropped silently.
        if (entryNumber < 0 || players.Length <= entryNumber || byPlayers.Length <= entryNumber) return;

        // アビリティ効果などで微調整された時間を取得
        float rate = byPlayers[entryNumber].StunTimeRate;


        var player = players[entryNumber];
        bool invalid = byPlayers[entryNumber].InvalidStun;
        // Immunity from any source replaces the stun with ItemDashDrink and returns before key
        // power or OnSuffer are touched.
        if (invalid)
        {
            player.Effect.ItemDashDrink();
            return;
        }
        // Key power is taken even when the unit has no Player object. The amount is whatever
        // SakasamaStunKeyReduceRate last stored, 0 until set.
        gameMainDataStores.PlayerKeyPowerStore.DirectSubKeyPower(entryNumber, byPlayers[entryNumber].StunKeyPowerSub);
        if (player.Player != null)
        {
            // A value of -1 marks a stun not caused by a player, which leaves the recorded causer
            // unchanged.
            if (actEntryNumber >= 0)
            {
                player.Player.StateBehaviour.ShareData
                    .changeStatesCondisionPlayerEntryNumber =
                    actEntryNumber;
            }
            // The final time is the base time times the clamped rate. For example, PineBomb's 4 s
            // with a skill offset of -0.5 gives 4 * 0.5 = 2 s.
            player.Player.RequestStun(stunTime * rate);
        }
        // OnSuffer fires with the unit's own EntryNumber whether or not a Player object exists.
        gameMainDataStores.SkillDataStore.OnSuffer?.Invoke(player.EntryNumber);
    }

    /// <summary>
    /// 指定プレイヤーのさかさまのスタン時のキーパワー減少量を保持する
    /// </summary>
    public void SakasamaStunKeyReduceRate(int entryNumber, int power)
    {
        // The amount is kept per player and used by every later Stun of that player until changed.
        byPlayers[entryNumber].StunKeyPowerSub = power;
    }

    /// <summary>
    /// スタン系のバフ操作イベント検出
    /// </summary>
    private void OnChangeStunBuff(
        BattleBuffConstants.BuffSource source,
        BattleBuffConstants.EffectStunType type,
        int targetEntryNumber, float val)
    {
        // Guards against events after Dispose and against targets outside 0..5.
        if (byPlayers != null && 0 <= targetEntryNumber
            && targetEntryNumber < byPlayers.Length)
        {
            byPlayers[targetEntryNumber].RenewRate(source, type, val);
        }
    }

    private class ByPlayer
    {
        /// <summary>デフォルト値</summary>
        private const float DEFAULT_RATE = 1f;
        /// <summary>補正値の最小値</summary>
        private const float DEFAULT_RATE_MIN = 0.1f;
        /// <summary>補正値の最大値</summary>
        private const float DEFAULT_RATE_MAX = 2f;

        /// <summary>
        /// [暗黒騎士の誓い]スキル効果のプレイヤー別の更新バッファ
        /// </summary>
        private struct BuffValue
        {
            /// <summary>スタン補正率</summary>
            public float stunTimeRate;

            /// <summary>シャッタースタンの追加時間</summary>
            public float extraShutterStunTime;
            /// <summary>スタンの回避</summary>
            public bool invalidStun;

            public void Clear()
            {
                // Rates are stored as offsets from DEFAULT_RATE, so 0 means no change.
                stunTimeRate = 0f;
                invalidStun = false;
                extraShutterStunTime = 0f;
            }
        }

        /// <summary>
        /// さかさま フィールドのスタン時同期によるキーパワー削減量
        /// </summary>
        private int stunKeyPowerSub;

        #region アビリティ&スキル

        /// <summary>
        /// [暗黒騎士の誓い]スキルの効果値更新バッファ
        /// </summary>
        private BuffValue skillBuff;

        /// <summary>
        /// アビリティ効果のプレイヤー別の更新バッファ
        /// </summary>
        private BuffValue abilityBuff;

        /// <summary>
        /// アイテム効果のプレイヤー別の更新バッファ
        /// </summary>
        private BuffValue itemBuff;

        #endregion

        /// <summary>
        /// 受けているキーパワー減少値
        /// </summary>
        public int StunKeyPowerSub
        {
            get { return stunKeyPowerSub; }
            set { stunKeyPowerSub = value; }
        }

        /// <summary>
        /// スタン時間補正値
        /// </summary>
        public float StunTimeRate
        {
            get
            {
                // The offsets from the three sources are added to 1 and clamped to 0.1..2. For
                // example, 1 + 0.3 + 0.4 + 0.5 = 2.2 is clamped to 2, and 1 - 1.5 = -0.5 becomes
                // 0.1.
                return Mathf.Clamp(
                    DEFAULT_RATE
                    + this.skillBuff.stunTimeRate
                    + this.abilityBuff.stunTimeRate
                    + this.itemBuff.stunTimeRate,
                    DEFAULT_RATE_MIN, DEFAULT_RATE_MAX
                );
            }
        }

        public float ExtraShutterStunTime
        {
            get
            {
                // An unclamped sum of extra seconds from the three sources.
                return
                    this.skillBuff.extraShutterStunTime
                    + this.abilityBuff.extraShutterStunTime
                    + this.itemBuff.extraShutterStunTime;
            }
        }

        public bool InvalidStun
        {
            get
            {
                // Any one source is enough to make the player immune.
                return
                    this.skillBuff.invalidStun
                    || this.abilityBuff.invalidStun
                    || this.itemBuff.invalidStun;
            }
        }

        public ByPlayer()
        {
            // Every buffer starts with a zero rate offset, no extra shutter time and no immunity.
            this.skillBuff.Clear();
            this.abilityBuff.Clear();
            this.itemBuff.Clear();
        }

        /// <summary>
        /// スタン時効果の更新
        /// </summary>
        public void RenewRate(
            BattleBuffConstants.BuffSource source,
            BattleBuffConstants.EffectStunType type, float val)
        {
            // Each source writes only its own buffer, so an ability event cannot overwrite a skill
            // value. Unknown sources are ignored.
            switch (source)
            {
                case BattleBuffConstants.BuffSource.SKILL:
                    RenewSkillRate(type, val);
                    break;
                case BattleBuffConstants.BuffSource.ABILITY:
                    RenewAbilityRate(type, val);
                    break;
                case BattleBuffConstants.BuffSource.ITEM:
                    RenewItemRate(type, val);
                    break;
                default:
                    break;
            }
        }

        private void RenewAbilityRate(
            BattleBuffConstants.EffectStunType type, float val)
        {
            switch (type)
            {
                case BattleBuffConstants.EffectStunType.INVALID:
                    // The latest value replaces the previous one rather than adding to it. For
                    // INVALID, any positive value means immune and zero or below clears it.
                    this.abilityBuff.invalidStun = val > 0f;
                    break;
                case BattleBuffConstants.EffectStunType.ADD_STUN_TIME_SHUTTER:
                    // Extra seconds and rate offsets are stored as given, so a later event with 0
                    // resets them.
                    this.abilityBuff.extraShutterStunTime = val;
                    break;
                case BattleBuffConstants.EffectStunType.STUN_TIME_RATE:
                    this.abilityBuff.stunTimeRate = val;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Uses the same mapping as RenewAbilityRate, written into the skill buffer.
        /// </summary>
        private void RenewSkillRate(
            BattleBuffConstants.EffectStunType type, float val)
        {
            switch (type)
            {
                case BattleBuffConstants.EffectStunType.INVALID:
                    this.skillBuff.invalidStun = val > 0f;
                    break;
                case BattleBuffConstants.EffectStunType.ADD_STUN_TIME_SHUTTER:
                    this.skillBuff.extraShutterStunTime = val;
                    break;
                case BattleBuffConstants.EffectStunType.STUN_TIME_RATE:
                    this.skillBuff.stunTimeRate = val;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Uses the same mapping again, written into the item buffer that ItemStun buffs feed.
        /// </summary>
        private void RenewItemRate(
            BattleBuffConstants.EffectStunType type, float val)
        {
            switch (type)
            {
                case BattleBuffConstants.EffectStunType.INVALID:
                    this.itemBuff.invalidStun = val > 0f;
                    break;
                case BattleBuffConstants.EffectStunType.ADD_STUN_TIME_SHUTTER:
                    this.itemBuff.extraShutterStunTime = val;
                    break;
                case BattleBuffConstants.EffectStunType.STUN_TIME_RATE:
                    this.itemBuff.stunTimeRate = val;
                    break;
                default:
                    break;
            }
        }
    }
}
