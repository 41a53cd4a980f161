/*
 * Accumulates play statistics as one CharaStats record per stage and character, kept in the base
 * class slot dictionary, plus one StatsNoSlot record held apart. LoadData splits StatsDataUpdater
 * output between these two stores. AddPlay finds or creates the record for a stage and character
 * and adds one match's results to it. The counting methods sum one field over all records, over
 * one stage, or over one character through shared helpers. GetAchievementByCharacter merges a
 * character's records from every stage into one CharaStats. Saving writes the slot records through
 * the base class and adds a "noSlot" entry when a StatsNoSlot was loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static JALTEDOR.OblazaXrpcModuleTypes;
using UnityEngine;

namespace ChaseGame.UserData
{
    /// <summary>
    /// プレイデータなどのユーザー情報クラス
    /// </summary>
    public class UserStatsData : BaseXrpcUseSlotData<CharaStats>
    {
        /// <summary>
        /// Null until a load yields a StatsNoSlot; saving checks only whether it is present.
        /// </summary>
        private StatsNoSlot noSlot;

        public override string DataTypeName { get { return "UserStatsData"; } }
        protected override int LatestVersion { get { return 230728; } }


        public UserStatsData()
        {
            SetDefaultData();
        }

        public override void LoadData(UserJsonData data)
        {
            if (data.datatype != DataTypeName)
            {
                return;
            }
            // The updater returns slot-keyed values; a load overwrites records with matching keys
            // and keeps any others already in the dictionary.
            var datas = StatsDataUpdater.Update(data.version, data.slotid, data.jsondata);
            foreach (var item in datas)
            {
                if (item.Value is CharaStats)
                {
                    if (m_userSlotDataList.ContainsKey(item.Key) == true)
                    {
                        m_userSlotDataList[item.Key] = item.Value as CharaStats;
                    }
                    else
                    {
                        m_userSlotDataList.Add(item.Key, item.Value as CharaStats);
                    }
                }
                else if (item.Value is StatsNoSlot)
                {
                    noSlot = item.Value as StatsNoSlot;
                }
                else
                {
                    // Values of other types are logged and skipped, so the rest of the load still
                    // proceeds.
                    Debug.LogError($"no support type {item.Value.GetType()}");
                }
            }
        }

        public override void AddSaveRequestData(UserJsonDataSaveRequest datalist)
        {
            //各ステージのデータ
            base.AddSaveRequestData(datalist);

            //全体でスロットに記録しないデータ登録
            if (noSlot != null)
            {
                // Only datalist and the key "noSlot" are passed; the noSlot object itself is not
                // handed to the call.
                AddSaveRequestEmptyData(datalist, "noSlot");
            }
        }

        public override void SetDefaultData()
        {
            // Drops every stage record; noSlot keeps whatever value it already had.
            m_userSlotDataList = new Dictionary<string, CharaStats>();
        }

        private CharaStats GetCharaStats(string stageId, int charaId, bool makeEmpty = false)
        {
            // Matches on the stage_id and chara_id stored in each value rather than on the
            // dictionary key, so records are found under whatever key they were loaded with.
            var data = m_userSlotDataList.Where(_item => _item.Value.stage_id == stageId && _item.Value.chara_id == charaId);


            CharaStats ret;
            if (data.Any())
            {
                ret = data.First().Value;
            }
            else if (makeEmpty)
            {
                ret = new CharaStats();
                ret.stage_id = stageId;
                ret.chara_id = charaId;
                // Dictionary.Add throws if a record with different stage_id or chara_id values
                // already sits under this MakeKey key.
                m_userSlotDataList.Add(StatsData.MakeKey(stageId, charaId), ret);
            }
            else
            {
                // Only AddPlay calls this method, and it passes makeEmpty true, so this null
                // branch is not reached from the shown code.
                ret = null;
            }


            return ret;
        }
        /// <summary>
        /// Sums a long projection over every record; an empty dictionary gives 0.
        /// </summary>
        private long CalcCountAll(Func<CharaStats, long> callback)
        {
            long result = 0;
            foreach (var cs in m_userSlotDataList)
            {
                result += callback(cs.Value);
            }

            return result;
        }

        /// <summary>
        /// Sums only records whose stage_id matches, adding up all characters played on that stage.
        /// </summary>
        private long CalcCountStage(string stageId, Func<CharaStats, long> callback)
        {
            long result = 0;
            foreach (var cs in m_userSlotDataList)
            {
                if (cs.Value.stage_id == stageId)
                {
                    result += callback(cs.Value);
                }

            }

            return result;
        }
        /// <summary>
        /// Sums only records whose chara_id matches, adding up all stages that character played.
        /// </summary>
        private long CalcCountChara(int charaId, Func<CharaStats, long> callback)
        {
            long result = 0;
            foreach (var cs in m_userSlotDataList)
            {
                if (cs.Value.chara_id == charaId)
                {
                    result += callback(cs.Value);
                }

            }

            return result;
        }

        public void AddPlay(GameConstants.Mode mode, string stageId, int charaId, GameConstants.WINTYPE winType, string[] medalIds, bool mvp,
                int kill, int assistKill, int down, int keypower_get, int chain, int shutter_destroy, int shutter_attack, int one_turn_3kill, int escape_block,
                bool all_same, int chat, int warp, int jump_point, int skill, int ability,
                int runDistance, float dangerPoint
            )
        {

            var data = GetCharaStats(stageId, charaId, true);

            // Only Local and Zenkoku matches change win, lose, draw, mvp, kill, assistKill and
            // down; other modes still increase play and the remaining counters.
            bool isVsPlayer = mode == GameConstants.Mode.Local || mode == GameConstants.Mode.Zenkoku;

            data.play += 1;

            if (isVsPlayer)
            {
                switch (winType)
                {
                    case GameConstants.WINTYPE.WIN:
                        data.win += 1;
                        break;
                    case GameConstants.WINTYPE.LOSE:
                        data.lose += 1;
                        break;
                    case GameConstants.WINTYPE.DRAW:
                        data.draw += 1;
                        break;
                    default:
                        // The exception is raised after play has already been incremented on the
                        // record.
                        throw new ArgumentException($"invalid winType : {winType}");
                }
            }

            if (isVsPlayer && mvp)
            {
                data.mvp += 1;
            }


            if (isVsPlayer)
            {
                data.kill += kill;
                data.assistKill += assistKill;
                data.down += down;
            }

            data.keypower_get += keypower_get;
            data.chain += chain;
            // max_chain keeps the largest single-match chain: a stored 4 with chain 6 becomes 6,
            // and a later chain of 3 leaves it at 6.
            if (data.max_chain < chain)
            {
                data.max_chain = chain;
            }
            data.shutter_destroy += shutter_destroy;
            data.shutter_attack += shutter_attack;
            data.one_turn_3kill += one_turn_3kill;
            data.escape_block += escape_block;
            if (all_same)
            {
                data.all_same_chara_match += 1;
            }
            // chat_battle counts matches with any positive chat count, while chat adds up the
            // totals.
            if (chat > 0)
            {
                data.chat_battle += 1;
            }
            data.chat += chat;
            data.warp += warp;
            data.jump_point += jump_point;
            data.skill += skill;
            data.ability += ability;

            foreach (string medalId in medalIds)
            {
                // The medal list holds one entry per id, and each occurrence in medalIds adds 1:
                // ["a", "a"] on a fresh record gives a count of 2.
                var medalData = data.medal.Find(_item => _item.id == medalId);
                if (medalData == null)
                {
                    medalData = new StringIdCount()
                    {
                        id = medalId,
                        count = 1,
                    };
                    data.medal.Add(medalData);
                }
                else
                {
                    medalData.count += 1;
                }
            }

            data.runDistance += runDistance;
            data.dangerPoint += dangerPoint;
        }


        public long WinCount(string stageId, bool makeEmpty = false)
        {
            // Adds up wins for every character on the stage; the SliceChara variants instead sum
            // one character across all stages.
            return CalcCountStage(stageId, (_item) => _item.win);
        }
        public long WinCountSliceChara(int charaId)
        {
            return CalcCountChara(charaId, (_item) => _item.win);
        }
        public long LoseCount(string stageId)
        {
            return CalcCountStage(stageId, (_item) => _item.lose);
        }

        public long DrawCount(string stageId)
        {
            return CalcCountStage(stageId, (_item) => _item.draw);
        }

        public long MvpCount()
        {
            return CalcCountAll((_item) => _item.mvp);
        }
        public long MvpCountSliceChara(int charaId)
        {
            return CalcCountChara(charaId, (_item) => _item.mvp);
        }

        public long ChatBattleCount()
        {
            return CalcCountAll((_cs) => _cs.chat_battle);
        }

        public long ChainCount()
        {
            return CalcCountAll((_cs) => _cs.chain);
        }

        public long KillCount()
        {
            return CalcCountAll((_cs) => _cs.kill);
        }
        public long KillCountSliceChara(int charaId)
        {
            return CalcCountChara(charaId, (_item) => _item.kill);
        }

        public long AssistKillCount()
        {
            return CalcCountAll((_cs) => _cs.assistKill);
        }

        public long Kill3ComboCount()
        {
            return CalcCountAll((_cs) => _cs.one_turn_3kill);
        }

        public long AllSameCharaMatchCount()
        {
            return CalcCountAll((_cs) => _cs.all_same_chara_match);
        }

        public long MedalCount(string medalId)
        {
            // A record without the medal contributes 0, so an id never earned gives 0.
            return CalcCountAll(
                (_cs) =>
                {
                    var medal = _cs.medal.Find(_item => _item.id == medalId);
                    return medal == null ? 0 : medal.count;
                }
            );
        }
        public long MedalCountSliceChara(int charaId, string medalId)
        {
            return CalcCountChara(
                charaId,
                (_cs) =>
                {
                    var medal = _cs.medal.Find(_item => _item.id == medalId);
                    return medal == null ? 0 : medal.count;
                }
            );
        }

        public long ShutterDestroyCount()
        {
            return CalcCountAll((_cs) => _cs.shutter_destroy);
        }
        public long ShutterAttackHitCount()
        {
            return CalcCountAll((_cs) => _cs.shutter_attack);
        }

        public long EscapeBlockCount()
        {
            return CalcCountAll((_cs) => _cs.escape_block);
        }

        public long WarpCount()
        {
            return CalcCountAll((_cs) => _cs.warp);
        }

        public long JumpPointCount()
        {
            return CalcCountAll((_cs) => _cs.jump_point);
        }

        public long SkillToKillCount(int charaId)
        {
            // Sums the skill counter of every stage record for this character.
            return CalcCountChara(charaId, (_cs) => _cs.skill);
        }

        public long AbilityCount(int charaId)
        {
            return CalcCountChara(charaId, (_cs) => _cs.ability);
        }

        public CharaStats GetAchievementByCharacter(int character)
        {
            // Collects the character's records from every stage; with no match the result is an
            // empty list, not null.
            var charaStats = this.m_userSlotDataList
                ?.Where(record => record.Value.chara_id == character)
                ?.Select(record => record.Value)
                ?.ToList();
            if (charaStats == null)
            {
                return null;
            }

            // Merges medals by id and adds their counts: stage A {x: 2} and stage B {x: 1, y: 1}
            // give {x: 3, y: 1}.
            var medalIds = charaStats
                .SelectMany(e => e.medal)
                .GroupBy(e => e.id)
                .Select(e => new StringIdCount
                {
                    id = e.Key,
                    count = e.Sum(v => v.count)
                }).ToList();

            // Every counter is the sum across stages except max_chain, which takes the largest
            // value. DefaultIfEmpty makes it 0 when the character has no records, and stage_id is
            // left at its default.
            var achievement = new CharaStats()
            {
                ability = charaStats.Sum(e => e.ability),
                all_same_chara_match = charaStats.Sum(e => e.all_same_chara_match),
                chain = charaStats.Sum(e => e.chain),
                chara_id = character,
                chat = charaStats.Sum(e => e.chat),
                chat_battle = charaStats.Sum(e => e.chat_battle),
                down = charaStats.Sum(e => e.down),
                draw = charaStats.Sum(e => e.draw),
                escape_block = charaStats.Sum(e => e.escape_block),
                keypower_get = charaStats.Sum(e => e.keypower_get),
                kill = charaStats.Sum(e => e.kill),
                assistKill = charaStats.Sum(e => e.assistKill),
                lose = charaStats.Sum(e => e.lose),
                max_chain = charaStats.Select(e => e.max_chain).DefaultIfEmpty().Max(),
                medal = medalIds,
                mvp = charaStats.Sum(e => e.mvp),
                one_turn_3kill = charaStats.Sum(e => e.one_turn_3kill),
                play = charaStats.Sum(e => e.play),
                shutter_attack = charaStats.Sum(e => e.shutter_attack),
                shutter_destroy = charaStats.Sum(e => e.shutter_destroy),
                warp = charaStats.Sum(e => e.warp),
                jump_point = charaStats.Sum(e => e.jump_point),
                skill = charaStats.Sum(e => e.skill),
                win = charaStats.Sum(e => e.win),
                runDistance = charaStats.Sum(e => e.runDistance),
                dangerPoint = charaStats.Sum(e => e.dangerPoint),
            };

            return achievement;
        }
    }
}
