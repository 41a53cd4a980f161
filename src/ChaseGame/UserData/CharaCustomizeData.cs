/*
 * Keeps per-character customization and progress records in the inherited m_userSlotDataList
 * dictionary, keyed by the character ID written as a decimal string. It offers get and set helpers
 * for level, experience, level bonus, skill, abilities, shogo ID, chat slots, fragments and unlock
 * state. The constructor fills the dictionary with defaults built from master data for each
 * enabled character, so master data has to be loaded before this object is created. LoadData then
 * replaces single entries with saved records once CharaCustomizeDataUpdater has migrated them.
 * Most accessors check the key first and fall back to 0, false or Invalid for unregistered
 * characters, while GetExpProgress, GetModelParameter and GetCharaData index the dictionary
 * directly and throw instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChaseGame.UserData
{
    /// <summary>
    /// キャラクターユーザーデータ
    /// </summary>
    public class CharaCustomizeData : BaseXrpcUseSlotData<UserCustomizeCharaData>
    {
        //-------------------------------------------------------------------------
        // Members
        //-------------------------------------------------------------------------

        //-------------------------------------------------------------------------
        // Properties
        //-------------------------------------------------------------------------
        public override string DataTypeName
        {
            // Record type tag; LoadData skips any incoming record whose datatype differs from this
            // string.
            get;
        } = "CharaCustomize";

        /// <summary>
        /// CharaCustomizeDataUpdater.Update accepts records up to this same value and throws for
        /// anything newer, so raising one without the other makes newer records fail to load.
        /// </summary>
        protected override int LatestVersion 
        {
            get;
        } = 230905;
        /// <summary>
        /// Positions inside CharaDataParam.skillIDs: GetUniqueSkillID reads slot 0, while new and
        /// migrated records equip the skill in slot 1 by default.
        /// </summary>
        private const int uniqueSkillIndex = 0;         //キャラ固有スキルのインデックス
        private const int customizableSkillIndex = 1;   //キャラ固有／カスタムスキルに含まれるカスタマイズ可能スキルのインデックス
        /// <summary>
        /// AddLevelBonus cuts the stored bonus down to this ceiling after adding; ConsumeLevelBonus
        /// instead refuses any spend larger than the stored amount.
        /// </summary>
        private const int levelBonusLimit = 23;         //レベルボーナスの上限
        /// <summary>
        /// Number of chat slots per role that GetDefaultData fills; the updater keeps its own
        /// MaxChatNum with the same value for its validation loop.
        /// </summary>
        private const int maxChatNum = 8;               //チャットスロット数

        //-------------------------------------------------------------------------
        // Methods
        //-------------------------------------------------------------------------

        public CharaCustomizeData()
        {
            // Defaults are built during construction from MasterDataManager, and saved records
            // loaded later through LoadData replace them one character at a time.
            SetDefaultData();
        }

        //----------レベル・経験値------------
        /// <summary>
        /// 経験値を獲得しレベルアップする
        /// </summary>
        public int GainExperience(int charaID, int exp)
        {
            // Adds exp, then walks upward from the next level to limitLevel, raising the level
            // once for each EXPTable threshold the new total has reached, and returns how many
            // levels were gained; unregistered characters gain nothing and return 0.
            int ret_upCnt = 0;

            m_userSlotDataList.TryGetValue(charaID.ToString(), out var party);
            var expTable = MasterDataManager.GetInstance().EXPTable;

            var limitLevel = SystemDataManager.Instance.GameConfigCharacter.limitLevel;

            // party is only touched inside this check, because TryGetValue leaves it null when the
            // key is absent.
            if (m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                // Experience is added even at the level cap; the loop then does not run, so the
                // total can keep growing past the last threshold.
                party.experiencePoint += exp;
                // Example: level 3, threshold 100 for level 4, 250 for level 5 and more than 260
                // for level 6, total becomes 260: levels 4 and 5 pass, level 6 stops the loop, and
                // the method returns 2.
                for (var level = party.level + 1; level <= limitLevel; level++)
                {
                    // Thresholds are compared with the running total experiencePoint, so they are
                    // treated as cumulative values rather than per-level increments.
                    if (party.experiencePoint < expTable.GetExperiencePoint(level))
                    {
                        break;
                    }

                    party.level++;
                    ret_upCnt++;
                }
            }

            return ret_upCnt;
        }

        /// <summary>
        ///経験値表記電を取得
        /// </summary>
        public float GetExpProgress(int charaID)
        {
            var expTable = MasterDataManager.GetInstance().EXPTable;
            // This indexer runs before any check, so the character must be registered; an
            // unregistered ID throws KeyNotFoundException.
            var party = m_userSlotDataList[charaID.ToString()];
            var limitLevel = SystemDataManager.Instance.GameConfigCharacter.limitLevel;
            // Characters at or above the cap always show a full bar.
            if (GetLevel(charaID) >= limitLevel)
            {
                return 1.0f;
            }

            var exp1 = expTable.GetExperiencePoint(party.level);
            var exp2 = expTable.GetExperiencePoint(party.level + 1);

            // A zero or negative gap between the two thresholds would divide by zero or flip the
            // sign, so progress is reported as 0.
            if (exp2 - exp1 <= 0)
            {
                return 0.0f;
            }

            // The integer part truncates to a whole percent before the float division: thresholds
            // 100 and 200 with 157 experience give 100*57/100 = 57, returned as 0.57; thresholds 0
            // and 300 with 100 experience give 33, returned as 0.33.
            return 100 * (party.experiencePoint - exp1) / (exp2 - exp1) / 100.0f;
        }

        /// <summary>
        /// 指定したキャラクターのレベルを取得
        /// むりやり取ってきたので登録されてないなどありそうなので注意。
        /// </summary>
        /// <returns>0=失敗</returns>
        public int GetLevel(int charaID)
        {
            if (m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                return m_userSlotDataList[charaID.ToString()].level;
            }

            return 0;
        }

        /// <summary>
        /// 指定したキャラクターのレベルが上限に到達しているかどうか
        /// </summary>
        /// <param name="charaID">キャラID</param>
        /// <returns>true:上限に到達、false:上限に到達していない</returns>
        public bool IsLevelMax(int charaID)
        {
            // Unregistered characters read as not at the cap.
            return m_userSlotDataList.ContainsKey(charaID.ToString()) && m_userSlotDataList[charaID.ToString()].level == SystemDataManager.Instance.GameConfigCharacter.limitLevel;
        }

        /// <summary>
        /// 指定したキャラクターの経験値を取得
        /// むりやり取ってきたので登録されてないなどありそうなので注意。
        /// </summary>
        /// <returns>0=失敗</returns>
        public int GetExperiencePoint(int charaID)
        {
            if (m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                return m_userSlotDataList[charaID.ToString()].experiencePoint;
            }

            return 0;
        }

        /// <summary>
        /// 指定したキャラクターのレベルボーナスを取得
        /// むりやり取ってきたので登録されてないなどありそうなので注意。
        /// </summary>
        /// <returns>0=失敗</returns>
        public int GetLevelBonus(int charaID)
        {
            if (m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                return m_userSlotDataList[charaID.ToString()].levelBonus;
            }

            return 0;
        }

        /// <summary>
        /// 指定したキャラクターのレベルボーナスを加算する
        /// むりやり取ってきたので登録されてないなどありそうなので注意。
        /// </summary>
        /// <returns>成否</returns>
        public bool AddLevelBonus(int charaID, int bonus)
        {
            if (m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                // Adds first and clamps afterwards, so an oversized bonus lands exactly on
                // levelBonusLimit: 20 plus 5 stores 23.
                m_userSlotDataList[charaID.ToString()].levelBonus += bonus;

                if (m_userSlotDataList[charaID.ToString()].levelBonus > levelBonusLimit)
                {
                    m_userSlotDataList[charaID.ToString()].levelBonus = levelBonusLimit;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// 指定したキャラクターのレベルボーナスをを消費する
        /// むりやり取ってきたので登録されてないなどありそうなので注意。
        /// </summary>
        /// <returns>成否</returns>
        public bool ConsumeLevelBonus(int charaID, int bonus)
        {
            // The spend is all or nothing: with 5 stored, consuming 6 returns false and leaves the
            // 5 untouched.
            if (m_userSlotDataList.ContainsKey(charaID.ToString()) && m_userSlotDataList[charaID.ToString()].levelBonus >= bonus)
            {
                m_userSlotDataList[charaID.ToString()].levelBonus -= bonus;
                return true;
            }

            return false;
        }
        /// <summary>
        /// 指定したキャラクターのレベルを設定
        /// むりやり取ってきたので登録されてないなどありそうなので注意。
        /// </summary>
        public void SetCharaLevel(int charaID, int level)
        {
            if (m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                // Only the level changes; experiencePoint is left as it is and limitLevel is not
                // consulted.
                m_userSlotDataList[charaID.ToString()].level = level;
            }
        }







        //----------特技-------------
        /// <summary>
        /// 特技を返す
        /// </summary>
        public int GetUniqueSkillID(int charaID)
        {
            // Reads the character's fixed skill from master data, not from the saved record; a
            // character with no master row yields 1.
            var param = MasterDataManager.GetInstance().CharaData.param.FirstOrDefault(x => x.charaID == charaID);

            if (param != null)
            {
                return param.skillIDs[uniqueSkillIndex];
            }
            return 1;
        }

        /// <summary>
        /// 指定キャラが装備しているスキルを返す
        /// </summary>
        /// <returns>スキルID</returns>
        public int GetSkillID(int charaID)
        {
            if (m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                // The equipped skill lives in the saved record; defaults and migration start it at
                // skillIDs[customizableSkillIndex].
                return m_userSlotDataList[charaID.ToString()].skillID;
            }

            return 0;
        }

        /// <summary>
        /// 指定キャラの装備スキルを変更
        /// </summary>
        /// <returns>変更が成功したら真</returns>
        public bool SetSkillID(int charaID, int skillID)
        {
            if (m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                // Stores skillID as given; on the next load MakeCharaData replaces an ID that has
                // no SkillData row with the character's default customizable skill.
                m_userSlotDataList[charaID.ToString()].skillID = skillID;
                return true;
            }

            return false;
        }

        //--------特性----------
        /// <summary>
        /// 指定キャラの装備特性を返す
        /// </summary>
        /// <returns>特性ID</returns>
        public int GetAbilityID(int charaID, int abilityNum)
        {
            if (m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                // Which field abilityNum selects is left to UserCustomizeCharaData.GetAbilityID;
                // unregistered characters give 0.
                return m_userSlotDataList[charaID.ToString()].GetAbilityID(abilityNum);
            }
            return 0;
        }

        /// <summary>
        /// 指定キャラの装備特性を変更
        /// </summary>
        /// <param name="charaID"></param>
        /// <param name="abilityNum">0～2</param>
        /// <param name="abilityID"></param>
        public void SetAbilityID(int charaID, int abilityNum, int abilityID)
        {
            if (m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                // Changes for unregistered characters are dropped without any return value to
                // report it.
                m_userSlotDataList[charaID.ToString()].SetAbilityID(abilityNum, abilityID);
            }

        }

        //---------称号---------

        /// <summary>
        /// 装備している称号IDを得る
        /// </summary>
        public int GetShogoID(int charaID)
        {
            if (m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                return m_userSlotDataList[charaID.ToString()].shogoID;
            }

            return 0;
        }

        /// <summary>
        /// 装備している称号IDを設定
        /// </summary>
        public void SetShogoID(int charaID, int shogoID)
        {
            if (m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                // An unregistered character is ignored; a shogo ID with no master row is only
                // replaced at load time, when MakeCharaData falls back to the initial ID.
                m_userSlotDataList[charaID.ToString()].shogoID = shogoID;
            }

        }

        /// <summary>
        /// 外装情報を返す
        /// </summary>
        /// <returns>ValueTuple<SpecialEffect,string>effect effectParam</returns>
        public (SpecialEffect, string) GetCharaEffect(int charaID, GameConstants.Role role )
        {
            if (!m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                // Unregistered characters get the plain effect with an empty parameter.
                return (SpecialEffect.NORMAL, "");
            }

            var data = m_userSlotDataList[charaID.ToString()];

            // Chaser reads the Oni others-accessory ID; every other role, including any that is
            // neither Chaser nor Getter, reads the Hito one.
            string charaOthersId = (role == GameConstants.Role.Chaser) ? data.OniOthersAccessaryId : data.HitoOthersAccessaryId;

            // The effect comes from the CharaOthers master row of the equipped others accessory,
            // so changing that accessory changes the effect.
            var param = MasterDataManager.GetInstance().CharaOthers.FindById(charaOthersId);


            return (param.effect, param.effectParam);

        }

        //-----スキンコスチューム-----

        /// <summary>
        /// 指定キャラのロックを解除する
        /// </summary>
        public void UnlockChara(int charaID,bool unlock = true)
        {
            // Passing false locks the character again; unregistered characters are ignored.
            m_userSlotDataList.TryGetValue(charaID.ToString(), out var p);
            if (m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                p.unlock = unlock;
            }
        }

        /// <summary>
        /// キャラの解禁状態を取得
        /// </summary>
        /// <returns>アンロックされていたら真</returns>
        public bool GetUnlock(int charaID)
        {
            return m_userSlotDataList.ContainsKey(charaID.ToString()) && m_userSlotDataList[charaID.ToString()].unlock;
        }


        /// <summary>
        /// スキン／コスチュームの所持枚数を取得
        /// </summary>
        /// <param name="charaID">キャラID (GameConstants.Character) </param>
        /// <returns></returns>
        public int GetCharaFragment(int charaID)
        {
            if(m_userSlotDataList.TryGetValue(charaID.ToString(), out UserCustomizeCharaData userCharaData))
            {
                return userCharaData.possessFragment;
            }
            // userSlotDataListにキャラのデータがない
            return 0;
        }

        /// <summary>
        /// 指定したキャラクターのカケラを加算する
        /// </summary>
        /// <returns>成否</returns>
        public bool IncreaseCharaFragment(int charaID, int value)
        {
            // Adds value to both the held count and deltaFragment, which MakeCharaData resets to 0
            // on every load; reaching needKakeraNum unlocks the character and caps the held count
            // there.
            if (m_userSlotDataList.TryGetValue(charaID.ToString(), out UserCustomizeCharaData userCharaData))
            {
                var master = MasterDataManager.GetInstance();

                // キャラのマスターデータを取得
                var charaParam = master.CharaData.param.FirstOrDefault(x => x.charaID == charaID);              

                //取得必要数を取得
                int needKakeraNumber = charaParam.needKakeraNum;

                //所持数を増やす
                userCharaData.possessFragment += value;

                //取得数を増やす
                userCharaData.deltaFragment += value;

                //所持数が解放条件以上であれば解放
                if (needKakeraNumber <= userCharaData.possessFragment)
                {
                    // Example: need 30, holding 25, adding 10 gives 35, so the character unlocks
                    // and possessFragment is cut to 30 while deltaFragment still records the full
                    // 10.
                    userCharaData.unlock = true;
                    userCharaData.possessFragment = needKakeraNumber;
                }

            }
            return false;
        }

        /// <summary>
        /// 指定したキャラのカケラの数を上書きする
        /// </summary>
        public void SetCharaFragment(int charaID, int value)
        {
            // The master lookup runs before the dictionary check and its result is dereferenced,
            // so charaID needs a master row even when the character has no saved record.
            int needKakeraNumber = MasterDataManager.GetInstance().CharaData.param.FirstOrDefault(x => x.charaID == charaID).needKakeraNum;

            m_userSlotDataList.TryGetValue(charaID.ToString(), out var tgtChara);
            if (m_userSlotDataList.ContainsKey(charaID.ToString()))
            {
                tgtChara.possessFragment = value;
                // The upper clamp runs first and unlocks, then negatives are raised to 0: setting
                // 40 with need 30 stores 30 and unlocks, while setting -5 stores 0 and leaves
                // unlock as it was.
                if (needKakeraNumber <= tgtChara.possessFragment)
                {
                    tgtChara.unlock = true;
                    tgtChara.possessFragment = needKakeraNumber;
                }
                if (tgtChara.possessFragment < 0)
                {
                    tgtChara.possessFragment = 0;
                }

            }
        }

        //----------会話時ボイス--------
        /// <summary>
        /// 現在設定中のチャットのIDを取得
        /// </summary>
        public int GetChatID(int charaID, GameConstants.Role role, int index)
        {
            // Reads the category stored in the given slot for the role, then looks up the master
            // chat row matching that category, the character and the role; -1 means no row
            // matched.
            string chara = charaID.ToString();
            // Stays Invalid for unregistered characters and for roles other than Chaser and
            // Getter, and the master lookup below still runs with Invalid.
            GameConstants.ChatCategory cat = GameConstants.ChatCategory.Invalid;
            if (m_userSlotDataList.ContainsKey(chara))
            {
                // index goes straight into the slot list, so an out-of-range index throws rather
                // than returning -1.
                if (role == GameConstants.Role.Chaser)
                {
                    //鬼の時はOni
                    cat = (GameConstants.ChatCategory)m_userSlotDataList[chara].OniChatList[index];
                }
                else if (role == GameConstants.Role.Getter)
                {
                    //逃走中はHito
                    cat = (GameConstants.ChatCategory)m_userSlotDataList[chara].HitoChatList[index];
                }
            }

            //マスタデータから現在選択中のカテゴリかつキャラIDと合致するチャットデータを返す
            var param = MasterDataManager.GetInstance().ChatData.param.FirstOrDefault(x => x.category == cat && x.charaID == charaID && x.role == role);
            if (param == null)
            {
                return -1;
            }

            return param.chatID;
        }

        public ChatDataParam GetChatData(int charaID, GameConstants.Role role, int index)
        {
            // Same lookup as GetChatID, but it returns the whole master row through ChatData.Find,
            // with GetChatCategory supplying the slot value.
            return MasterDataManager.GetInstance().ChatData.Find(charaID, role, GetChatCategory(charaID, role, index));
        }

        /// <summary>
        /// 指定したキャラの対応するチャット用スロットの値を取得
        /// </summary>
        /// <returns></returns>
        public GameConstants.ChatCategory GetChatCategory(int charaID, GameConstants.Role role, int index)
        {
            // Chaser maps to OniChatList and Getter to HitoChatList; slots store the category as
            // an int, which is cast back to ChatCategory here.
            string chara = charaID.ToString();
            if (m_userSlotDataList.ContainsKey(chara))
            {
                if (role == GameConstants.Role.Chaser)
                {
                    //鬼の時はOni
                    return (GameConstants.ChatCategory)m_userSlotDataList[chara].OniChatList[index];
                }
                else if (role == GameConstants.Role.Getter)
                {
                    //逃走中はHito
                    return (GameConstants.ChatCategory)m_userSlotDataList[chara].HitoChatList[index];
                }
            }
            // Invalid covers both an unregistered character and a role other than Chaser or
            // Getter.
            return GameConstants.ChatCategory.Invalid;
        }

        /// <summary>
        /// 指定したキャラの対応するチャット用スロットの値を変更
        /// </summary>
        /// <param name="role"></param>
        /// <param name="index">0～7</param>
        /// <param name="category"></param>
        public void SetChatCategory(int charaID, GameConstants.Role role, int index, GameConstants.ChatCategory category)
        {
            // Writes the category as an int into the role's list; other roles and unregistered
            // characters change nothing, and the value is only checked by ChatCategoryIsValid on
            // the next load.
            string chara = charaID.ToString();
            if (m_userSlotDataList.ContainsKey(chara))
            {
                if (role == GameConstants.Role.Chaser)
                {
                    //鬼の時はOni
                    m_userSlotDataList[chara].OniChatList[index] = (int)category;
                }
                else if (role == GameConstants.Role.Getter)
                {
                    //逃走中はHito
                    m_userSlotDataList[chara].HitoChatList[index] = (int)category;
                }



            }


        }


        /// <summary>
        /// データを初期化する
        /// </summary>
        public override void SetDefaultData()
        {
            // A new dictionary replaces the old one, so calling this discards every loaded record.
            m_userSlotDataList = new Dictionary<string, UserCustomizeCharaData>();

            foreach (var item in MasterDataManager.GetInstance().CharaData.param)
            {
                // Only enabled master rows get an entry; disabled characters get each key-checked
                // getter's fallback value.
                if (item.isEnable)
                {
                    // Dictionary.Add throws ArgumentException if the master table repeats a
                    // charaID.
                    m_userSlotDataList.Add(item.charaID.ToString(), GetDefaultData(item.charaID));
                }
            }
        }

        /// <summary>
        /// デフォルトデータを作成する
        /// </summary>
        /// <returns></returns>
        public static UserCustomizeCharaData GetDefaultData(int charaID)
        {
            // Builds a new record from master defaults, or returns null when charaID has no master
            // row; it is static so CharaCustomizeDataUpdater can rebuild the oldest saves with it.
            var master = MasterDataManager.GetInstance();
            CharaDataParam charaParam = MasterDataManager.GetInstance().CharaData.GetCharaData(charaID);
            if (charaParam == null)
            {
                return null;
            }
            var tmpData = new UserCustomizeCharaData();

            // With DebugIO.LoadLocalCustomize on, a JSON file in the dressup folder beside
            // Application.dataPath, named after the GameConstants.Character enum name, replaces
            // the whole default and skips every assignment below.
            if (DebugIO.LoadLocalCustomize)
            {
                var character = (GameConstants.Character)charaID;
                var path = Application.dataPath + "/../dressup/" + character.ToString() + ".json";
                if (global::System.IO.File.Exists(path))
                {
                    string obj;
                    using (global::System.IO.StreamReader inputFile = new global::System.IO.StreamReader(path))
                    {
                        obj = inputFile.ReadToEnd();
                        inputFile.Close();
                    }
                    // StringEnumConverter lets enum fields in that file be written by name as well
                    // as by number.
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<UserCustomizeCharaData>(obj, new Newtonsoft.Json.Converters.StringEnumConverter());
                }
            }

            // New records start unlocked with no held or newly gained fragments.
            tmpData.unlock = true;
            tmpData.possessFragment = 0;
            tmpData.deltaFragment = 0;
            // Equips the customizable skill at index 1, not the unique skill at index 0.
            tmpData.skillID = charaParam.skillIDs[customizableSkillIndex];

            // Each Hito and Oni accessory slot copies the master default ID, and the weapon slot
            // takes the Oni weapon default.
            tmpData.HitoHeadAccessaryId = charaParam.defaultHitoHeadAccID;
            tmpData.HitoBodyAccessaryId = charaParam.defaultHitoBodyAccID;
            tmpData.HitoFootAccessaryId = charaParam.defaultHitoFootAccID;
            tmpData.HitoOthersAccessaryId = charaParam.defaultHitoOthersAccID;
            tmpData.OniHeadAccessaryId = charaParam.defaultOniHeadAccID;
            tmpData.OniBodyAccessaryId = charaParam.defaultOniBodyAccID;
            tmpData.OniFootAccessaryId = charaParam.defaultOniFootAccID;
            tmpData.OniOthersAccessaryId = charaParam.defaultOniOthersAccID;
            tmpData.weaponAccessaryId = charaParam.defaultOniWeaponAccID;

            // Preset rows are taken in master-table order, separately for each role.
            ChatDefaultPresetDataParam[] hitoParam = master.ChatDefaultPreset.param.Where(x => x.charaID == charaParam.charaID && x.role == GameConstants.Role.Getter).ToArray();
            ChatDefaultPresetDataParam[] oniParam = master.ChatDefaultPreset.param.Where(x => x.charaID == charaParam.charaID && x.role == GameConstants.Role.Chaser).ToArray();


            // Example: 3 Getter presets fill HitoChatList slots 0 to 2 with their categories and
            // slots 3 to 7 with 0.
            for (var i = 0; i < maxChatNum; i++)
            {
                tmpData.HitoChatList[i] = i < hitoParam.Length ? (int)hitoParam[i].category : 0;
                tmpData.OniChatList[i] = i < oniParam.Length ? (int)oniParam[i].category : 0;
            }

            // The master row must hold at least three ability IDs.
            tmpData.abilityID_1 = charaParam.abilityIDs[0];
            tmpData.abilityID_2 = charaParam.abilityIDs[1];
            tmpData.abilityID_3 = charaParam.abilityIDs[2];
            // Starts from the shogo master's initial ID, the same fallback MakeCharaData uses for
            // an unknown ID.
            tmpData.shogoID = master.Shogo.GetInitialId();

            tmpData.experiencePoint = 0;
            tmpData.levelBonus = 0;
            return tmpData;
        }

        /// <summary> 
        /// キャラクター生成時設定用データを作成して返す
        /// </summary>
        public CharacterModelCustomize GetModelParameter(int charaID)
        {
            // Uses the indexer directly, so an unregistered character throws KeyNotFoundException
            // instead of getting a fallback.
            return (CharacterModelCustomize)m_userSlotDataList[charaID.ToString()];
        }

        /// <summary>
        /// カスタマイズデータを戻す
        /// </summary>
        public UserCustomizeCharaData GetCharaData(int charaID)
        {
            // Returns the stored object itself, so edits made by the caller change this
            // character's held state; an unregistered ID throws KeyNotFoundException.
            return m_userSlotDataList[charaID.ToString()];
        }

        /// <summary>
        /// JSONからデータをロードする
        /// </summary>
        /// <param name="jsonData">中身</param>
        public override void LoadData(JALTEDOR.OblazaXrpcModuleTypes.UserJsonData data)
        {
            // Records of another data type are skipped without error.
            if (data.datatype != DataTypeName)
            {
                return;
            }

            // slotid must be numeric, since Int32.Parse throws FormatException otherwise; parsing
            // and reformatting normalizes the key, so "007" is stored under "7".
            int charaID = Int32.Parse(data.slotid);
            string key = charaID.ToString();
            // The updater migrates older versions and returns null for records it discards, in
            // which case the default entry built by the constructor stays in place.
            var characterCustomizeData = CharaCustomizeDataUpdater.Update(data.version, data.jsondata, charaID);
            if (characterCustomizeData == null)
            {
                return;
            }

            // セーブデータを更新（読み込み）
            if (m_userSlotDataList.ContainsKey(key))
            {
                // An existing key, normally the default built for an enabled character, is
                // overwritten by the loaded record.
                m_userSlotDataList[key] = characterCustomizeData;
            }
            else
            {
                // Absent keys can only belong to characters disabled in master data, since the
                // constructor adds each enabled one and the updater rejects IDs without a master
                // row.
                m_userSlotDataList.Add(key, characterCustomizeData);
            }
        }
    }
}
