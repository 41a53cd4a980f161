/*
 * Keeps the buffs now acting on one player, identified by EntryNumber, as a list of BuffInfo
 * entries, and turns each change into callbacks. ControlList sends an add, remove or value update
 * to a private method. That method finds entries by actor, target, source, type and identifier,
 * changes BuffList, and then recomputes the combined value for the group sharing that target,
 * source and type. The recomputation picks a vector sum or one of four scalar rules (count,
 * halving decay, first entry wins, plain sum) from the target and type. It reports the result
 * through OnChangeEffect or OnChangeEffectUseVector3, while OnChangeEnableBuff reports single
 * entries being added or removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// BuffInfo is a class, so UpdateList changes Value on the same object that BuffList holds and that
/// OnChangeEnableBuff handlers received.
/// </summary>
public class BuffInfo : IBattleBuffInfo
{
    /// <summary>
	/// 登録したキャラのエントリ世代番号
	/// </summary>
	public int ActorEntryNumber { get; private set; }

    /// <summary>
    /// バフ効果適応対象
    /// </summary>
    public ChaseGame.BattleBuffConstants.BuffTarget Target { get; private set; }

    /// <summary>
    /// バフ効果発生源
    /// </summary>
    public ChaseGame.BattleBuffConstants.BuffSource Source { get; private set; }

    /// <summary>
    /// バフ効果属性
    /// </summary>
    public int BuffType { get; private set; }

    /// <summary>
    /// バフ区別ID(一意にして取得・削除を行う)
    /// </summary>
    public string Identifier { get; private set; }

    /// <summary>
    /// 重複回数
    /// </summary>
    public int DeplicationCount { get; set; }

    /// <summary>
    /// バフ効果値
    /// </summary>
    public float Value { get; set; }

    /// <summary>
    /// Read only when the group uses vector values (see IsUseVectorValue); the scalar rules read
    /// Value alone.
    /// </summary>
    public Vector3 VectorValue { get; set; }

    /// <summary>
    /// バフ情報のリセット
    /// </summary>
    public void Reset()
    {
        // Identifier, DeplicationCount and VectorValue are not touched by Reset.
        ActorEntryNumber = -1;
        Target = ChaseGame.BattleBuffConstants.BuffTarget.NONE;
        Source = ChaseGame.BattleBuffConstants.BuffSource.NONE;
        BuffType = -1;
        Value = 0f;
    }

    /// <summary>
    /// DeplicationCount stays 0 here; AddList raises it for duplicates after construction.
    /// </summary>
    public BuffInfo(int actor, ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source, int type,
        string identifier, float val, Vector3 vectVal)
    {
        ActorEntryNumber = actor;
        Target = target;
        Source = source;
        BuffType = type;
        Identifier = identifier;
        Value = val;
        VectorValue = vectVal;
    }

    /// <summary>
    /// 引数で与えられた内容と一致するか
    /// </summary>
    public bool IsMatch(int actor, ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source, int type, string identifier)
    {
        // Value, VectorValue and DeplicationCount take no part in matching, so duplicate copies
        // made by AddList all match one another.
        return ActorEntryNumber == actor &&
            Target == target &&
            Source == source &&
            BuffType == type &&
            Identifier == identifier;
    }
}

/// <summary>
/// Value-type form of the buff data with public setters and no DeplicationCount;
/// BattleBuffPlayerStore stores BuffInfo, not this struct.
/// </summary>
public struct StructBuffInfo : IBattleBuffInfo
{
    /// <summary>
    /// 登録したキャラのエントリ世代番号
    /// </summary>
    public int ActorEntryNumber { get; set; }

    /// <summary>
    /// バフ効果適応対象
    /// </summary>
    public ChaseGame.BattleBuffConstants.BuffTarget Target { get; set; }

    /// <summary>
    /// バフ効果発生源
    /// </summary>
    public ChaseGame.BattleBuffConstants.BuffSource Source { get; set; }

    /// <summary>
    /// バフ効果属性
    /// </summary>
    public int BuffType { get; set; }

    /// <summary>
    /// バフ効果値
    /// </summary>
    public float Value { get; set; }

    public Vector3 VectorValue { get; set; }

    /// <summary>
    /// バフ区別ID(一意にして取得・削除を行う)
    /// </summary>
    public string Identifier { get; set; }

    public StructBuffInfo(
        int actor,
        ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source,
        int type,
        string identifier,
        float val,
        Vector3 vectVal)
    {
        ActorEntryNumber = actor;
        Target = target;
        Source = source;
        BuffType = type;
        Identifier = identifier;
        Value = val;
        VectorValue = vectVal;
    }

    /// <summary>
    /// Form for scalar-only buffs: VectorValue becomes Vector3.zero, which adds nothing to a vector
    /// sum.
    /// </summary>
    public StructBuffInfo(
        int actor,
        ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source,
        int type,
        string identifier,
        float val
    )
    {
        ActorEntryNumber = actor;
        Target = target;
        Source = source;
        BuffType = type;
        Identifier = identifier;
        Value = val;
        VectorValue = Vector3.zero;
    }
}

/// <summary>
/// When duplication is allowed, BuffList may hold several entries with equal keys, told apart by
/// DeplicationCount.
/// </summary>
public class BattleBuffPlayerStore : IDisposable
{
    /// <summary>
    /// バフ効果の変更が起こった際に呼び出す委譲
    /// </summary>
    public System.Action<ChaseGame.BattleBuffConstants.BuffTarget,
        ChaseGame.BattleBuffConstants.BuffSource,
        int, int, float> OnChangeEffect { get; set; }

    /// <summary>
    /// ベクトル値のバフ効果を使用する場合の変更が起こった際に呼び出す委譲
    /// </summary>
    public System.Action<ChaseGame.BattleBuffConstants.BuffTarget,
        ChaseGame.BattleBuffConstants.BuffSource,
        int, int, Vector3> OnChangeEffectUseVector3 { get; set; }

    /// <summary>
    /// バフ効果情報が変更された際に呼び出される委譲
    /// </summary>
    public System.Action<int, IBattleBuffInfo, bool> OnChangeEnableBuff { get; set; }

    /// <summary>
    /// A value outside these three makes ControlList do nothing.
    /// </summary>
    public enum ControlType
    {
        Add,
        Remove,
        Update
    }

    /// <summary>
    /// Owner of this store, passed as the entry argument of every callback; ActorEntryNumber is
    /// instead the actor that registered a buff.
    /// </summary>
    public int EntryNumber { get; private set; }

    /// <summary>
    /// 有効になっている効果
    /// </summary>
    public List<BuffInfo> BuffList { get; private set; }

    /// <summary>
    /// コンストラクタ
    /// 初期化を行う
    /// </summary>
    /// <param name="entryNumber">エントリ番号</param>
    public BattleBuffPlayerStore(int entryNumber)
    {
        EntryNumber = entryNumber;
        BuffList = new List<BuffInfo>();
    }

    /// <summary>
    /// Only OnChangeEffect is detached; the other two callbacks and BuffList keep their contents.
    /// </summary>
    public void Dispose()
    {
        OnChangeEffect = null;
    }

    /// <summary>
    /// Remove reads only the five keys and Update reads the keys and val, so an update cannot
    /// change VectorValue or DeplicationCount.
    /// </summary>
    public void ControlList(ControlType control,
        int actor, ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source, int type,
        string identifier, float val, Vector3 vectorVal, bool allowDuplication)
    {
        switch (control)
        {
            case ControlType.Add:
                AddList(actor, target, source, type, identifier, val, vectorVal, allowDuplication);
                break;

            case ControlType.Remove:
                RemoveList(actor, target, source, type, identifier);
                break;

            case ControlType.Update:
                UpdateList(actor, target, source, type, identifier, val);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// 現在影響を受けている内容にバフ効果を追加する
    /// </summary>
    private void AddList(
        int actor,
        ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source,
        int type,
        string identifier,
        float val,
        Vector3 vectorVal,
        bool allowDuplication)
    {
        var info = BuffList.FirstOrDefault(x =>
            x.IsMatch(actor, target, source, type, identifier));

        if (info == null)
        {
            var data = new BuffInfo(actor, target, source, type,
                identifier, val, vectorVal);

            BuffList.Add(data);

            // The entry is announced before the group total is recomputed, so OnChangeEnableBuff
            // handlers run before OnChangeEffect reports the new value.
            OnChangeEnableBuff?.Invoke(EntryNumber, data, true);

            UpdateEffectValue(target, source, type);
        }
        else
        {
            // Without allowDuplication a repeated add is ignored: the existing entry keeps its
            // value and no callback fires.
            if (allowDuplication)
            {
                var data = new BuffInfo(actor, target, source, type,
                identifier, val, vectorVal);

                // The copy gets one more than the highest count among its matches. Example: the
                // first add has 0, the second 1, the third 2; if the count-0 entry is then
                // removed, the next add still gets 3.
                int max = BuffList.Where(x => x.IsMatch(actor, target, source, type,
                identifier)).Max(x => x.DeplicationCount);

                data.DeplicationCount = max + 1;

                BuffList.Add(data);

                OnChangeEnableBuff?.Invoke(EntryNumber, data, true);

                UpdateEffectValue(target, source, type);
            }
        }
    }

    /// <summary>
    /// 現在影響を受けている内容からバフ効果を削除する
    /// </summary>
    private void RemoveList(
        int actor,
        ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source,
        int type,
        string identifier)
    {
        // Only the earliest matching entry is removed, so with duplicates each call takes away one
        // copy, oldest first; an unknown key does nothing.
        var info = BuffList.FirstOrDefault(x =>
            x.IsMatch(actor, target, source, type, identifier));

        if (info != null)
        {
            // The callback runs before the entry is taken out, so a handler still finds it in
            // BuffList.
            OnChangeEnableBuff?.Invoke(EntryNumber, info, false);

            BuffList.Remove(info);
            // If the group is now empty, the scalar rules report 0 and the vector rule reports
            // Vector3.zero.
            UpdateEffectValue(target, source, type);
        }
    }

    /// <summary>
    /// 現在影響を受けているバフ効果の値を更新する
    /// </summary>
    private void UpdateList(
        int actor,
        ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source,
        int type,
        string identifier,
        float val)
    {
        // Only the earliest matching entry changes; other duplicates keep their old Value, and
        // OnChangeEnableBuff is not raised.
        var info = BuffList.FirstOrDefault(x =>
            x.IsMatch(actor, target, source, type, identifier));

        if (info != null)
        {
            info.Value = val;

            UpdateEffectValue(target, source, type);
        }
    }

    /// <summary>
    /// バフ効果の更新を行い更新が起こった場合のみ委譲で通知
    /// </summary>
    private void UpdateEffectValue(ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source, int type)
    {
        // The vector check comes first, so a vector group never reaches the scalar rules or
        // OnChangeEffect.
        if (IsUseVectorValue(target, source, type))
        {
            UpdateUseVectorEffectValue(target, source, type);
            return;
        }

        UpdateCommonEffectValue(target, source, type);
    }

    /// <summary>
    /// The total is sent through OnChangeEffect on every call, whether or not it changed.
    /// </summary>
    private void UpdateCommonEffectValue(ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source, int type)
    {
        float val = 0f;

        // The group is every entry with the same target, source and type from any actor and any
        // identifier, sorted by descending Value.
        var targetList = BuffList.Where(x =>
            x.Target == target &&
            x.Source == source &&
            x.BuffType == type).OrderByDescending(x => x.Value);

        // 内容の頭数をカウントするのみ
        if (IsUseEffectCount(target, source, type))
        {
            foreach (var data in targetList)
            {
                // Each entry adds 1 whatever its Value, so duplicates and zero or negative entries
                // count too.
                val++;
            }
        }
        // 影響値をそのまま参照はしない減衰をかける処理
        else if (IsDecreaseEffectVal(target, source, type))
        {
            // Positive values, largest first: the largest counts in full and each later one at
            // half. Example: 10, 6, 4 give 10 + 3 + 2 = 15. Entries of exactly 0 fall in neither
            // list.
            var plrList = targetList.Where(x => x.Value > 0f).
                OrderByDescending(x => x.Value);
            float pVal = 0f;
            foreach (var data in plrList)
            {
                // pVal is 0 only before the first positive entry is added, so this test picks out
                // the first element.
                pVal += pVal == 0f ? data.Value : data.Value / 2f;
            }

            // Negatives run most negative first, so the largest magnitude counts in full. Example:
            // -8, -2 give -8 + -1 = -9, and with the positives above the total is 15 - 9 = 6.
            var minList = targetList.Where(x => x.Value < 0f).
                OrderBy(x => x.Value);
            float mVal = 0f;
            foreach (var data in minList)
            {
                mVal += mVal == 0f ? data.Value : data.Value / 2f;
            }
            val = pVal + mVal;
        }
        // 最初に適用された値が有効値(上書きはされない)
        else if (IsApplyFirst(target, source, type))
        {
            // "First" is the earliest entry added, taken in list order. An empty group gives 0.
            var info = BuffList.FirstOrDefault(x =>
                x.Target == target && x.Source == source && x.BuffType == type);
            val = info != null ? info.Value : 0f;
        }
        // 内容の値を単純に加算していくのみ
        else
        {
            // Plain sum of every entry in the group; the descending order changes nothing beyond
            // float rounding.
            foreach (var data in targetList)
            {
                val += data.Value;
            }
        }

        // Arguments go in the order target, source, type, this store's EntryNumber, then the
        // combined value.
        OnChangeEffect?.Invoke(target, source, type, EntryNumber, val);
    }

    /// <summary>
    /// ベクトル情報を使用したバフ効果を更新する
    /// </summary>
    private void UpdateUseVectorEffectValue(ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source, int type)
    {
        float val = 0f;

        Vector3 vect = Vector3.zero;

        var targetList = BuffList.Where(x =>
            x.Target == target &&
            x.Source == source &&
            x.BuffType == type).OrderByDescending(x => x.Value);

        // Adds up VectorValue for every entry in the group, whatever its actor or identifier; an
        // empty group gives Vector3.zero.
        foreach (var data in targetList)
        {
            val += data.Value;
            vect += data.VectorValue;
        }

        // Only the summed vector is reported, with the same argument order as OnChangeEffect.
        OnChangeEffectUseVector3?.Invoke(target, source, type, EntryNumber, vect);
    }

    /// <summary>
    /// ベクトル値のバフ効果を使うか判定する
    /// </summary>
    private bool IsUseVectorValue(ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source, int type)
    {
        // 加速は常にベクトル値を使用する
        if (target == ChaseGame.BattleBuffConstants.BuffTarget.CHARACTER_ADDPOWER && type == 5)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 対象の影響する効果を参照せずに影響を与える対象の数をカウントする
    /// </summary>
    private bool IsUseEffectCount(ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source, int type)
    {
        // These predicates read only target and type; source is never consulted, so buffs from
        // every source share one rule.
        if (target == ChaseGame.BattleBuffConstants.BuffTarget.HIDE)
        {
            if (type == (int)ChaseGame.BattleBuffConstants.EffectHideType.ALL_STEALTH ||
                type == (int)ChaseGame.BattleBuffConstants.EffectHideType.HIDE_NAME_PLATE)
            {
                return true;
            }
        }

        if (target == ChaseGame.BattleBuffConstants.BuffTarget.OTHER)
        {
            if (type == (int)ChaseGame.BattleBuffConstants.EffectOtherType.PCR)
            {
                return true;
            }
        }

        // アイテム・鍵・メダル関連
        if (target == ChaseGame.BattleBuffConstants.BuffTarget.KEY_POWER)
        {
            if (type == (int)ChaseGame.BattleBuffConstants.EffectKeyPowerType.MEDAL)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 一番最初に有効化された影響がその間の値を決定する
    /// </summary>
    private bool IsApplyFirst(ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source, int type)
    {
        // STUN with STUN_TIME_RATE and ITEM with DIRECTION keep the Value of whichever group entry
        // was added first.
        bool isEnable = false;

        if ((target == ChaseGame.BattleBuffConstants.BuffTarget.STUN) &&
            type == (int)ChaseGame.BattleBuffConstants.EffectStunType.STUN_TIME_RATE)
        {
            isEnable = true;
        }

        if (target == ChaseGame.BattleBuffConstants.BuffTarget.ITEM &&
            type == (int)ChaseGame.BattleBuffConstants.EffectItemType.DIRECTION)
        {
            isEnable = true;
        }
        return isEnable;
    }

    /// <summary>
    /// 影響値を減衰して影響を与えるパターンか判定する
    /// </summary>
    private bool IsDecreaseEffectVal(ChaseGame.BattleBuffConstants.BuffTarget target,
        ChaseGame.BattleBuffConstants.BuffSource source, int type)
    {
        bool isEnable = false;

        // This pair is the only group given the halving decay.
        if (target == ChaseGame.BattleBuffConstants.BuffTarget.DASH_GAUGE && type == 1)
        {
            isEnable = true;
        }
        return isEnable;
    }
}
