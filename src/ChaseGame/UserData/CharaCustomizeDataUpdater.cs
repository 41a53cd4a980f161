/*
 * Migrates one saved character record, given as a version number and JSON text, into a current
 * UserCustomizeCharaData for CharaCustomizeData.LoadData. Update first drops certain character and
 * version combinations, and characters unknown to master data, by returning null. It then picks a
 * parsing branch by version range, each range applying its own repair, and throws
 * UserDataNotSupportException above the newest supported version. Every surviving record then
 * passes through MakeCharaData, which copies it field by field into a new object and replaces
 * values that master data does not recognize with master defaults.
 */
using System;
using System.Linq;
using ChaseGame.UserData;

namespace ChaseGame.UserData
{
    public static class CharaCustomizeDataUpdater
    {

        /// <summary>
        /// CharaLevelMin replaces a stored level of 0 or below; CustomizableSkillIndex and
        /// MaxChatNum hold the same values as the matching constants in CharaCustomizeData;
        /// StartDashShogoID is the one ID that the listed shogo IDs are merged into.
        /// </summary>
        private const int CharaLevelMin = 1;
        private const int CustomizableSkillIndex = 1;
        private const int MaxChatNum = 8;
        private const int StartDashShogoID = 281;

        /// <summary>
        /// Returns null when the record should be dropped, which leaves the default entry in place;
        /// checks run in order, so version 230500 for character 9 is dropped by the fourth check,
        /// while the same version for character 8 passes the third.
        /// </summary>
        public static UserCustomizeCharaData Update(int version, string json, int charaId)
        {
            if(version <= 230106 && charaId == 10)
            {
                // 装備がエンプティに設定されていたので削除
                return null;
            }

            if(version <= 230213 && charaId == 11)
            {
                // フレームがエンプティに設定されていたので削除
                return null;
            }
            
            if(version <= 230419 && charaId == 8)
            {
                // 付けられない装備が設定されていたので削除
                return null;
            }

            if(version <= 230721 && charaId == 9)
            {
                // 旧バージョンのデータは破棄する
                return null;
            }
            
            // Master data is consulted only after the per-character discards; an ID with no master
            // row is logged as an error and dropped.
            var charaParam = MasterDataManager.GetInstance().CharaData.GetCharaData(charaId);
            if(charaParam == null)
            {
                UnityEngine.Debug.LogError($"CharaCustomizeDataUpdater 把握できないキャラクターID charaId:{charaId} version:{version}");
                return null;
            }

            UserCustomizeCharaData data;
            // The oldest saves are rebuilt from GetDefaultData; the JSON is parsed only to read
            // its unlock flag.
            if (version <= 220821)
            {
                // キャラクターの仕様に手を入れた分はV220821のデータを全部破棄する
                // 理由：
                // ・称号：称号をリストではなくIDで管理するよう変更した
                // ・やり投げウラ特性：74, 75を新規追加した
                // ・称号チケットカスタム：キャラごとに称号リストを作成し保存するので移行は諦める
                
                UserCustomizeCharaData tmpData = UnityEngine.JsonUtility.FromJson<UserCustomizeCharaData>(json);
                data = CharaCustomizeData.GetDefaultData(charaId);

                if (charaParam == null)
                {
                    return null;
                }

                // 所持中で、デフォルトではないコスチュームを持っているのはキャラID 5の時だけ、そのキャラだけカケラを1だけ残して全部破棄する
                // 理由：
                // 当時のデバッグで性能調整のために一部のキャラクターに特性を与えていたのでそれを引き継がせたい
                // そのためにコスチュームを購入する必要があるが、コスチュームを1つ損失するだけで済む
                if (charaParam.isDefault == false && tmpData.unlock && charaParam.charaID == 5)
                {
                    // The kept single fragment survives MakeCharaData, which copies
                    // possessFragment unchanged.
                    data.possessFragment = 1;
                    UnityEngine.Debug.Log($"CharaCustomizeDataUpdater charaId:{charaId} version:{version} カケラ1残して初期化");
                }
                else
                {
                    UnityEngine.Debug.Log($"CharaCustomizeDataUpdater charaId:{charaId} version:{version} 初期化");
                }
            }
            else if(version <= 230207)
            {
                // V220821から230207の間のみ影響のあるデータを修正
                data = UnityEngine.JsonUtility.FromJson<UserCustomizeCharaData>(json);

                // スタートダッシュの称号を整理（既に入手している称号がリストから消えていたので）
                data.shogoID = data.shogoID switch
                {
                    281 => StartDashShogoID,
                    305 => StartDashShogoID,
                    329 => StartDashShogoID,
                    377 => StartDashShogoID,
                    401 => StartDashShogoID,
                    425 => StartDashShogoID,
                    353 => StartDashShogoID,
                    497 => StartDashShogoID,
                    521 => StartDashShogoID,
                    473 => StartDashShogoID,
                    449 => StartDashShogoID,
                    _ => data.shogoID
                };

                // Example of the remap above: a stored shogo ID of 305 becomes StartDashShogoID,
                // while an unlisted ID such as 300 is kept; MakeCharaData still checks the result
                // against the shogo master.
                UnityEngine.Debug.Log($"CharaCustomizeDataUpdater charaId:{charaId} version:{version} 称号：スタートダッシュを統合");
            }
            else if (version <= 230607)
            {
                // Records in this range are parsed as they are; only an unlocked character 12 is
                // corrected to hold exactly needKakeraNum fragments.
                data = UnityEngine.JsonUtility.FromJson<UserCustomizeCharaData>(json);

                // キャラID 12が解放されていたら必要数のカケラを所持済みに変更
                if (data.unlock && charaParam.charaID == 12)
                {
                    data.possessFragment = charaParam.needKakeraNum;
                    UnityEngine.Debug.Log($"CharaCustomizeDataUpdater charaId:{charaId} version:{version} 必要数のカケラを所持済みに");
                }
            }
            else if (version <= 230905)
            {
                // The newest supported range needs no repair beyond MakeCharaData.
                data = UnityEngine.JsonUtility.FromJson<UserCustomizeCharaData>(json);
                UnityEngine.Debug.Log($"CharaCustomizeDataUpdater charaId:{charaId} version:{version}");
            }
            else
            {
                // Versions above the last branch throw instead of being parsed.
                throw new UserDataNotSupportException($"CharaCustomizeDataUpdater not support version {version}");
            }

            // バージョン差分を無視して制約を更新する処理
            data = MakeCharaData(data, charaId, charaParam, version);

            return data;
        }
        
        // ゲーム起動直後にパーティ情報作る時と同じ処理
        private static UserCustomizeCharaData MakeCharaData(UserCustomizeCharaData data, int charaID, CharaDataParam param, int dataVersion)
        {
            // ゲーム起動直後にキャラごとの初期化なので、dataVersion は使わない。
            var master = MasterDataManager.GetInstance();
            CharaDataParam charaParam = master.CharaData.GetCharaData(charaID);
            // Because it starts from a blank object, any field not copied below is left out of the
            // migrated record.
            var tmpData = new UserCustomizeCharaData();

            // Default characters are always unlocked, whatever the save says.
            tmpData.unlock = param.isDefault || data.unlock;
            tmpData.level = data.level > 0 ? data.level : CharaLevelMin;    // 取得中であればレベルを維持、取得中でなければレベルを初期化
            tmpData.possessFragment = data.possessFragment; //取得した枚数に関してかけらは維持
            // deltaFragment restarts at 0 on every load, so it counts only fragments added through
            // IncreaseCharaFragment since then.
            tmpData.deltaFragment = 0;

            SkillDataParam tgtParam = master.SkillData.param.FirstOrDefault(x => x.skillID == data.skillID);
            //装着スキルならそれを入れて、ダメなデフォルトを入れる
            int customskillid = charaParam.skillIDs[CustomizableSkillIndex];
            // A skill ID with no SkillData row falls back to the character's customizable skill.
            tmpData.skillID = tgtParam == null ? customskillid : tgtParam.skillID;
            tmpData.experiencePoint = data.experiencePoint;
            tmpData.levelBonus = data.levelBonus;

            // Null or empty accessory IDs take the master default for that slot; non-empty IDs are
            // copied as stored.
            tmpData.HitoHeadAccessaryId = !string.IsNullOrEmpty(data.HitoHeadAccessaryId) ? data.HitoHeadAccessaryId : param.defaultHitoHeadAccID;
            tmpData.HitoBodyAccessaryId = !string.IsNullOrEmpty(data.HitoBodyAccessaryId) ? data.HitoBodyAccessaryId : param.defaultHitoBodyAccID;
            tmpData.HitoFootAccessaryId = !string.IsNullOrEmpty(data.HitoFootAccessaryId) ? data.HitoFootAccessaryId : param.defaultHitoFootAccID;
            tmpData.HitoOthersAccessaryId = !string.IsNullOrEmpty(data.HitoOthersAccessaryId) ? data.HitoOthersAccessaryId : param.defaultHitoOthersAccID;
            tmpData.OniHeadAccessaryId = !string.IsNullOrEmpty(data.OniHeadAccessaryId) ? data.OniHeadAccessaryId : param.defaultOniHeadAccID;
            tmpData.OniBodyAccessaryId = !string.IsNullOrEmpty(data.OniBodyAccessaryId) ? data.OniBodyAccessaryId : param.defaultOniBodyAccID;
            tmpData.OniFootAccessaryId = !string.IsNullOrEmpty(data.OniFootAccessaryId) ? data.OniFootAccessaryId : param.defaultOniFootAccID;
            tmpData.OniOthersAccessaryId = !string.IsNullOrEmpty(data.OniOthersAccessaryId) ? data.OniOthersAccessaryId : param.defaultOniOthersAccID;
            tmpData.weaponAccessaryId = !string.IsNullOrEmpty(data.weaponAccessaryId) ? data.weaponAccessaryId : param.defaultOniWeaponAccID;

            ChatDefaultPresetDataParam[] hitoParam = master.ChatDefaultPreset.param.Where(x => x.charaID == charaID && x.role == GameConstants.Role.Getter).ToArray();
            ChatDefaultPresetDataParam[] oniParam = master.ChatDefaultPreset.param.Where(x => x.charaID == charaID && x.role == GameConstants.Role.Chaser).ToArray();
            CharaDataParam cparam = master.CharaData.param.FirstOrDefault(x => x.charaID == charaID);

            // An ability ID counts as valid when AbilityData holds a matching row; otherwise the
            // master's ability for the same position is used.
            Func<int, bool> isValidAbility = (int _id) =>
            {
                return master.AbilityData.param.Find(_item => _item.abilityID == _id) != null;
            };

            tmpData.abilityID_1 = isValidAbility(data.abilityID_1) ? data.abilityID_1 : cparam.abilityIDs[0];
            tmpData.abilityID_2 = isValidAbility(data.abilityID_2) ? data.abilityID_2 : cparam.abilityIDs[1];
            tmpData.abilityID_3 = isValidAbility(data.abilityID_3) ? data.abilityID_3 : cparam.abilityIDs[2];
            tmpData.shogoID = data.shogoID;

            // 称号の有効チェック
            var shogoParam = master.Shogo.param.Find(_item => _item.id == tmpData.shogoID);
            if(shogoParam == null)
            {
                // 無効な称号IDの場合はデフォルトの称号を設定
                tmpData.shogoID = master.Shogo.GetInitialId();
            }

            // 持ち替えチャットスロットの有効チェック処理
            for (var i = 0; i < MaxChatNum; i++)
            {
                // Example: a HitoChatList slot 2 holding a category that fails
                // ChatCategoryIsValid, with five Getter presets, gets preset 2's category; the
                // same case in slot 6 gets 0, because only presets 0 to 4 exist.
                tmpData.HitoChatList[i] = GameConstants.ChatCategoryIsValid((GameConstants.ChatCategory)data.HitoChatList[i]) ? data.HitoChatList[i] : (i < hitoParam.Length) ? (int)hitoParam[i].category : 0;
                tmpData.OniChatList[i] = GameConstants.ChatCategoryIsValid((GameConstants.ChatCategory)data.OniChatList[i]) ? data.OniChatList[i] : (i < oniParam.Length) ? (int)oniParam[i].category : 0;
            }

            return tmpData;
        }
    }
}
