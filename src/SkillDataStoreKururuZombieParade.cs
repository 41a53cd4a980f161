/*
 * Keeps, per player, which team-buff skill IDs are active and reports each enable or disable
 * through OnChangeEnable as (aid, entry number, param, level, enabled). Activate and Deactivate
 * apply the aid to every unit on the activator's team, the activator included. Each ByPlayer
 * ignores a repeated enable, and a disable for an aid it does not hold, so notifications fire only
 * on real changes. A change to any phase other than Normal, SuddenDeath or OverTime disables every
 * active aid for every player. Dispose unsubscribes from the phase store and empties the records
 * without raising disables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>くるるZ-Paradeのデータストア</summary>
public class SkillDataStoreKururuZombieParade : ISkillTeamBuff, System.IDisposable
{
    /// <summary>能力適用変更通知</summary>
    public Action<int, int, ChaseGame.SkillDataParam, int, bool> OnChangeEnable { get; set; }

    /// <summary>ゲームメインデータストア</summary>
    IGameMainDataStores gameMainDataStores;

    /// <summary>カウント保止</summary>
    ByPlayer[] byPlayer;

    /// <summary>コンストラクター</summary>
    public SkillDataStoreKururuZombieParade(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        // Six fixed slots for entry numbers 0 to 5; a unit with any other entry number has no
        // slot.
        byPlayer = new ByPlayer[6];

        for (int i = 0; i < byPlayer.Length; i++)
        {
            var temp = new ByPlayer(i);
            // The relay adds the slot's entry number so listeners on this class can see whose buff
            // changed.
            temp.OnChangeEnable += (aid, param, level, enable) =>
            {
                OnChangeEnable?.Invoke(aid, temp.EntryNumber, param, level, enable);
            };
            byPlayer[i] = temp;
        }

        // Stays subscribed for the life of the store; Dispose removes the same handler.
        gameMainDataStores.PhaseStore.OnChange += OnChangePhase;
    }

    /// <summary>ゲームオブジェクト開放</summary>
    public void Dispose()
    {
        gameMainDataStores.PhaseStore.OnChange -= OnChangePhase;
        foreach (var item in byPlayer)
            item.Dispose();
        byPlayer = null;
        gameMainDataStores = null;
    }

    /// <summary>コア発動開始</summary>
    /// <param name="actEntryNumber">プレイヤーのENTRY_NUMBER</param>
    /// <param name="aid">スキル効果ID</param>
    public void Activate(int actEntryNumber, int aid, ChaseGame.SkillDataParam param, int skillLevel)
    {
        // The activator is found by entry number, not by array index.
        IBattlePlayerUnit actUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.FirstOrDefault(x => x.EntryNumber == actEntryNumber);
        IBattlePlayerUnit[] battlePlayerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;

        foreach (var unit in battlePlayerUnit)
        {
            if (unit.TeamMember.Team == actUnit.TeamMember.Team)
            {
                // Assumes every unit's entry number has a slot; FirstOrDefault returns null for
                // one that does not.
                byPlayer.FirstOrDefault(x => x.EntryNumber == unit.EntryNumber).CountUp(aid, param, skillLevel);
            }
        }
    }

    /// <summary>コア発動終了</summary>
    /// <param name="actEntryNumber">プレイヤーのENTRY_NUMBER</param>
    /// <param name="aid">スキル効果ID</param>
    public void Deactivate(int actEntryNumber, int aid)
    {
        IBattlePlayerUnit actUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.FirstOrDefault(x => x.EntryNumber == actEntryNumber);
        IBattlePlayerUnit[] battlePlayerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;

        foreach (var unit in battlePlayerUnit)
        {
            if (unit.TeamMember.Team == actUnit.TeamMember.Team)
            {
                // Each teammate loses the aid only if it holds it; a teammate without it just
                // logs.
                byPlayer.FirstOrDefault(x => x.EntryNumber == unit.EntryNumber).CountDown(aid);
            }
        }
    }

    /// <summary>ゲーム結果</summary>
    void OnChangePhase(GameMainPhaseDefine.Phase fromP, GameMainPhaseDefine.Phase toP)
    {
        // Normal, SuddenDeath and OverTime keep the buffs; any other target phase clears them.
        // fromP is not used.
        switch (toP)
        {
            case GameMainPhaseDefine.Phase.Normal:
                break;

            case GameMainPhaseDefine.Phase.SuddenDeath:
                break;

            case GameMainPhaseDefine.Phase.OverTime:
                break;

            default:
                foreach (var item in byPlayer)
                    item.ClearCount();
                break;
        }
    }

    private class ByPlayer : IDisposable
    {
        /// <summary>能力適用変更通知</summary>
        public Action<int, ChaseGame.SkillDataParam, int, bool> OnChangeEnable { get; set; }

        /// <summary>ゾンビへの変身効果を受けた人のEntryNumber</summary>
        private int entryNumber;

        /// <summary>射程ゾンビコア発動記録保持{EnableのActionをもつ、採用すると保持するコア}</summary>
        private Dictionary<int, Tuple<ChaseGame.SkillDataParam, int>> activeSkillDictionary;

        /// <summary>ゾンビへの変身効果を受けた人のEntryNumber</summary>
        public int EntryNumber { get { return entryNumber; } }

        /// <summary>射程ゾンビ発動数</summary>
        public int Count
        {
            get
            {
                // Reads 0 after Dispose has set the dictionary to null.
                if (activeSkillDictionary == null)
                    return 0;

                return activeSkillDictionary.Count;
            }
        }

        /// <summary>コンストラクター</summary>
        public ByPlayer(int en)
        {
            activeSkillDictionary = new Dictionary<int, Tuple<ChaseGame.SkillDataParam, int>>();
            entryNumber = en;
        }

        /// <summary>ゲームオブジェクト開放</summary>
        public void Dispose()
        {
            // Clears without raising disables, unlike ClearCount.
            activeSkillDictionary.Clear();
            activeSkillDictionary = null;
            OnChangeEnable = null;
        }

        /// <summary>コア発動数更新</summary>
        /// <param name="aid">スキル効果ID</param>
        public void CountUp(int aid, ChaseGame.SkillDataParam param, int skillLevel)
        {
            // The enable is sent before the aid is recorded. A second CountUp with the same aid
            // keeps the first param and level.
            if (!activeSkillDictionary.ContainsKey(aid))
            {
                OnChangeEnable?.Invoke(aid, param, skillLevel, true);
                activeSkillDictionary.Add(aid, new Tuple<ChaseGame.SkillDataParam, int>(param, skillLevel));
            }
            else
            {
                Debug.Log($"{GetType()} 既に効果が適用されているようです。");
            }
        }

        /// <summary>コア発動数更新</summary>
        /// <param name="aid">スキル効果ID</param>
        public void CountDown(int aid)
        {
            if (activeSkillDictionary.ContainsKey(aid))
            {
                var pair = activeSkillDictionary[aid];
                // The disable carries the param and level stored at enable time.
                OnChangeEnable?.Invoke(aid, pair.Item1, pair.Item2, false);
                activeSkillDictionary.Remove(aid);
            }
            else
            {
                Debug.Log($"{GetType()} 効果を終了させようとしましたが既に終了されているようです。");
            }
        }

        /// <summary>玉虫使って勝利したのでそのままだと残る場合があるためクリア時に強制解除</summary>
        public void ClearCount()
        {
            // Disables are raised before the dictionary is cleared, so each held aid gets exactly
            // one disable.
            foreach (var keyVal in activeSkillDictionary)
            {
                OnChangeEnable?.Invoke(keyVal.Key, keyVal.Value.Item1, keyVal.Value.Item2, false);
            }
            activeSkillDictionary.Clear();
        }
    }
}
