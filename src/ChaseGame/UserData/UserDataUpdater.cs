/*
 * Turns a stored customization record into a UserData object ready for UserCustomizeData. Update
 * first uses the version number to decide whether to discard the JSON, parse it or refuse it. It
 * then always passes the result through MakeUserData. MakeUserData builds a fresh object field by
 * field, replacing missing or out-of-range values with defaults and resetting the mode and floor
 * selections.
 */
using System;
using System.Linq;
using UnityEngine;

namespace ChaseGame.UserData
{
    /// <summary>
    /// ユーザーデータアップデート系
    /// </summary>
    public static class UserDataUpdater
    {
        public static UserData Update(int version, string json)
        {
            UserData data = null;
            // For version 220629 or lower the JSON is not read at all, so the player starts from a
            // blank UserData that MakeUserData then repairs. For example, its null name becomes
            // "ナナシ" and its sensitivity of 0 becomes 3.
            if (version <= 220629)
            {
                // 初期バージョンはデータ無しで新規にする
                data = new UserData();
                Debug.Log($"UserDataUpdater version:{version} 初期化");
            }
            else if (version <= UserData.Version)
            {
                // Versions up to and including UserData.Version are parsed by JsonUtility as they
                // are.
                data = JsonUtility.FromJson<UserData>(json);
                Debug.Log($"UserDataUpdater version:{version}");
            }
            else
            {
                // Any newer version is rejected, and the exception passes up through
                // UserCustomizeData.LoadData to its caller.
                throw new UserDataNotSupportException($"UserDataUpdater not support version {version}");
            }

            // 共通で正しいデータか確認しておく
            return MakeUserData(data);
        }

        /// <summary>
        /// Copies field by field into a new object, so any field added to UserData must also be
        /// copied here or it is reset on every load.
        /// </summary>
        private static UserData MakeUserData(UserData receiveData)
        {
            // Mode and floor are always reset to Local and 1, whatever was stored.
            UserData userData = new UserData()
            { 
                userName = string.IsNullOrEmpty(receiveData.userName) ? "ナナシ" : receiveData.userName,
                selectMode = (int)GameConstants.Mode.Local,
                selectFloorID = 1,
            };
            // The stored character ID is kept only if the master data lists an enabled character
            // with that ID, and otherwise falls back to 1. Master character data must therefore be
            // reachable through MasterDataManager when this runs.
            CharaDataParam charaInfo = MasterDataManager.GetInstance().CharaData.param.FirstOrDefault(x => x.isEnable && x.charaID == receiveData.selectCharacterID);
            userData.selectCharacterID = charaInfo?.charaID ?? 1;

            userData.selectBGM = receiveData.selectBGM;
            userData.selectPracticeModeStage = (!string.IsNullOrEmpty(receiveData.selectPracticeModeStage)) ? receiveData.selectPracticeModeStage : "Shibuya01";
            // CPU level is clamped rather than replaced: 12 becomes 9 and -3 becomes 0.
            userData.selectPracticeModeCPULevel = Mathf.Clamp(receiveData.selectPracticeModeCPULevel, 0, 9);
            userData.selectPracticeModeFirstOni = receiveData.selectPracticeModeFirstOni;
                        
            userData.selectDressSortType = receiveData.selectDressSortType;
            userData.selectDressSortOrderType = receiveData.selectDressSortOrderType;
            // Out-of-range sensitivity and volume fall back to the defaults instead of being
            // clamped, so a stored sensitivity of 15 becomes 3, not 10, and a stored volume of 20
            // becomes 1.
            userData.sensitivity = (UserCustomizeData.c_cameraSensitivityMin <= receiveData.sensitivity && receiveData.sensitivity <= UserCustomizeData.c_cameraSensitivityMax) ? receiveData.sensitivity : UserCustomizeData.c_defaultSensitivity;
            userData.reverseVertical = receiveData.reverseVertical;
            userData.reverseHorizontal = receiveData.reverseHorizontal;
            userData.enableAuto = receiveData.enableAuto;
            userData.autochangeskill = receiveData.autochangeskill;
            userData.changeNameCount = receiveData.changeNameCount;
            userData.headphoneVolume = (UserCustomizeData.c_volumeMin <= receiveData.headphoneVolume && receiveData.headphoneVolume <= UserCustomizeData.c_volumeMax) ? receiveData.headphoneVolume : UserCustomizeData.c_defaultVolume;

            userData.isMatchingEmoteOpen = receiveData.isMatchingEmoteOpen;
            userData.isMatchingTipsOpen = receiveData.isMatchingTipsOpen;
            userData.isMatchingBGMOpen = receiveData.isMatchingBGMOpen;
            userData.sameTeamMatching = receiveData.sameTeamMatching;

            userData.teamResultMode = receiveData.teamResultMode;
            userData.latestInformationVersion = receiveData.latestInformationVersion;

            userData.hideNameRanking = receiveData.hideNameRanking;
            userData.hideNameBattleMember = receiveData.hideNameBattleMember;
            userData.hideNameBattleMyself = receiveData.hideNameBattleMyself;

            return userData;
        }
    }
}
