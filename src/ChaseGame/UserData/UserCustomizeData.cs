/*
 * Holds the player's own settings and menu selections in one UserData object, m_userData, which
 * every accessor here reads or writes directly. The constructor fills it through SetDefaultData,
 * and LoadData later replaces it with the object UserDataUpdater rebuilds from a stored record
 * whose datatype is "UserCustomize". Numeric settings have fixed inclusive ranges: sensitivity
 * runs from 1 to 10 and headphone volume from 0 to 13. The setters and step methods here never
 * move a value outside those ranges. The range and default constants are public because
 * UserDataUpdater repairs loaded values against the same bounds.
 */
using System;
using System.IO;
using UnityEngine;
using static JALTEDOR.OblazaXrpcModuleTypes;

namespace ChaseGame.UserData
{
    /// <summary>
    /// The generic argument is the stored type. m_userData is not declared in this class, so it
    /// comes from the base class and is the single instance every member below edits.
    /// </summary>
    public class UserCustomizeData : BaseXrpcUseSingleData<UserData>
    {
        /// <summary>
        /// LoadData compares incoming records against this exact string, and a record with any
        /// other datatype is ignored.
        /// </summary>
        public override string DataTypeName { get; } = "UserCustomize";
        /// <summary>
        /// Tied to UserData.Version, which is also the highest version UserDataUpdater accepts
        /// before it throws.
        /// </summary>
        protected override int LatestVersion { get; } = UserData.Version;

        /// <summary>
        /// Default sensitivity 3 lies inside the 1 to 10 range. UserDataUpdater also falls back to
        /// it when a stored sensitivity is out of range.
        /// </summary>
        public const int c_defaultSensitivity = 3;
        /// <summary>
        /// Default volume 1 is also the value UserDataUpdater substitutes when a stored volume is
        /// outside 0 to 13.
        /// </summary>
        public const int c_defaultVolume = 1;
        public const bool c_defaultAutoChangeSkill = true;
        public const bool c_defaultSameTeamMatching = true;
        /// <summary>
        /// Both volume bounds are inclusive, so SetHeadphoneVolume accepts 0 and 13.
        /// </summary>
        public const int c_volumeMax = 13;
        public const int c_volumeMin = 0;
        /// <summary>
        /// Both sensitivity bounds are inclusive, so 1 and 10 are valid stored values.
        /// </summary>
        public const int c_cameraSensitivityMax = 10;
        public const int c_cameraSensitivityMin = 1;

        public UserCustomizeData()
        {
            // Runs before any load so that every accessor has a non-null m_userData to work on.
            // LoadData later replaces the whole object.
            SetDefaultData();
        }

        public override void LoadData(UserJsonData data)
        {
            // A record for another data type leaves the current data untouched, defaults included.
            if (data.datatype == DataTypeName)
            {
                // The updater returns a new validated object rather than editing the current one,
                // so unsaved changes in m_userData are replaced. It throws
                // UserDataNotSupportException when the version is newer than UserData.Version.
                m_userData = UserDataUpdater.Update(data.version, data.jsondata);
            }
        }

        /// <summary>
        /// Cast straight from the stored int, with no check that the value is a defined Mode.
        /// </summary>
        public GameConstants.Mode SelectMode { get { return (GameConstants.Mode)m_userData.selectMode; } }
        public int SelectFloorID { get { return m_userData.selectFloorID; } }
        public int SelectCharacterID { get { return m_userData.selectCharacterID; } }
        public int SelectBGM { get { return m_userData.selectBGM; } }
        public int SelectDressSortType { get { return m_userData.selectDressSortType; } }
        public int SelectDressSortOrderType { get { return m_userData.selectDressSortOrderType; } }
        /// <summary>
        /// Returns the three practice settings together, in the same order that
        /// SetPracticeModeParameter takes them.
        /// </summary>
        public (int cpuLevel, string stageName, bool isFirstOniTurn) SelectPracticeModeParameter { get { return (m_userData.selectPracticeModeCPULevel, m_userData.selectPracticeModeStage, m_userData.selectPracticeModeFirstOni); } }

        public string Name { get { return m_userData.userName; } }

        public void SetName(string name)
        {
            m_userData.userName = name;
            // The count rises on every call, even when the new name equals the current one, and
            // nothing here caps it.
            m_userData.changeNameCount++;
        }

        public int ChangeNameCount { get { return m_userData.changeNameCount; } }

        public void SetSelectMode(GameConstants.Mode mode) { m_userData.selectMode = (int)mode; }
        public void SetSelectFloorID(int id) { m_userData.selectFloorID = id; }
        public void SetSelectCharacterID(int id) { m_userData.selectCharacterID = id; }
        public void SetSelectBGM(int id) { m_userData.selectBGM = id; }
        public void SetPracticeModeParameter(int cpuLevel, string stageName, bool isFirstOniTurn)
        {
            m_userData.selectPracticeModeCPULevel = cpuLevel;
            m_userData.selectPracticeModeStage = stageName;
            m_userData.selectPracticeModeFirstOni = isFirstOniTurn;
        }
        public void SetSelectDressSortType(int id) { m_userData.selectDressSortType = id; }
        public void SetSelectDressSortOrderType(int id) { m_userData.selectDressSortOrderType = id; }

        /// <summary>
        /// カメラの視点感度を取得します
        /// </summary>
        /// <returns></returns>
        public int GetCameraSensitivity()
        {
            return m_userData.sensitivity;
        }

        /// <summary>
        /// カメラの視点感度を保存します
        /// </summary>
        /// <returns></returns>
        public void SetCameraSensitivity(int sensVal)
        {
            // Out-of-range input is dropped without an error: passing 0 or 11 leaves the stored
            // sensitivity as it was.
            if (c_cameraSensitivityMin <= sensVal && sensVal <= c_cameraSensitivityMax)
            {
                m_userData.sensitivity = sensVal;
            }
        }

        /// <summary>
        /// カメラの視点逆転をの保存します
        /// </summary>
        /// <param name="flag"></param>
        public void SetCameraReverseVertical(bool flag)
        {
            m_userData.reverseVertical = flag;
        }

        /// <summary>
        /// カメラの視点逆転を取得します
        /// </summary>
        /// <returns></returns>
        public bool GetCameraReverseVertical()
        {
            return m_userData.reverseVertical;
        }

        /// <summary>
        /// カメラの視点左右逆転をの保存します
        /// </summary>
        /// <param name="flag"></param>
        public void SetCameraReverseHorizontal(bool flag)
        {
            m_userData.reverseHorizontal = flag;
        }

        /// <summary>
        /// カメラの視点左右逆転を取得します
        /// </summary>
        /// <returns></returns>
        public bool GetCameraReverseHorizontal()
        {
            return m_userData.reverseHorizontal;
        }

        /// <summary>
        /// カメラの自動割の保存します
        /// </summary>
        /// <param name="flag"></param>
        public void SetCameraEnableAutoCamera(bool flag)
        {
            m_userData.enableAuto = flag;
        }

        /// <summary>
        /// カメラの自動割を取得します
        /// </summary>
        /// <returns></returns>
        public bool GetCameraEnableAutoCamera()
        {
            return m_userData.enableAuto;
        }

        /// <summary>
        /// カメラの視点感度を + 1 にします
        /// </summary>
        public void IncreaseCameraSensitivity()
        {
            // Stops at the upper bound, so at 10 a further increase does nothing.
            if (m_userData.sensitivity < c_cameraSensitivityMax)
            {
                m_userData.sensitivity++;
            }
        }

        /// <summary>
        /// カメラの視点感度を - 1 にします
        /// </summary>
        public void DecreaseCameraSensitivity()
        {
            // At 1 a further decrease does nothing, so repeated presses never go below
            // c_cameraSensitivityMin.
            if (m_userData.sensitivity > c_cameraSensitivityMin)
            {
                m_userData.sensitivity--;
            }
        }

        /// <summary>
        /// 対戦時のヘッドフォンの音量を取得します
        /// </summary>
        /// <returns></returns>
        public int GetHeadphoneVolume()
        {
            return m_userData.headphoneVolume;
        }

        /// <summary>
        /// 対戦時のヘッドフォンの音量を保存します
        /// </summary>
        /// <returns></returns>
        public void SetHeadphoneVolume(int VolumeVal)
        {
            // A value such as 14 or -1 is ignored and the old volume is kept.
            if (c_volumeMin <= VolumeVal && VolumeVal <= c_volumeMax)
            {
                m_userData.headphoneVolume = VolumeVal;
            }
        }

        /// <summary>
        /// ヘッドフォンの音量を + 1 にします
        /// </summary>
        public void IncreaseHeadphoneVolume()
        {
            // At 13 the volume no longer rises.
            if (m_userData.headphoneVolume < c_volumeMax)
            {
                m_userData.headphoneVolume++;
            }
        }

        /// <summary>
        /// ヘッドフォンの音量を - 1 にします
        /// </summary>
        public void DecreaseHeadphoneVolume()
        {
            // At 0 the volume stays at 0.
            if (m_userData.headphoneVolume > c_volumeMin)
            {
                m_userData.headphoneVolume--;
            }
        }

        /// <summary>
        /// スキルの自動振り替えの設定を取得します
        /// </summary>
        /// <returns></returns>
        public bool GetAutoChangeSkill()
        {
            return m_userData.autochangeskill;
        }

        /// <summary>
        /// スキルの自動振り替えの設定を保存します
        /// </summary>
        /// <param name="flag"></param>
        public void SetAutoChangeSkill(bool flag)
        {
            m_userData.autochangeskill = flag;
        }

        /// <summary>
        /// chaseの同軍優先設定を取得します
        /// </summary>
        public bool GetSameTeamMatching()
        {
            return m_userData.sameTeamMatching;
        }

        /// <summary>
        /// chaseの同軍優先設定を保存します
        /// </summary>
        public void SetSameTeamMatching(bool isOn)
        {
            m_userData.sameTeamMatching = isOn;
        }

        /// <summary>
        /// エモートを閉じた設定を取得します
        /// </summary>
        public bool IsMatchingEmoteOpen()
        {
            return m_userData.isMatchingEmoteOpen;
        }

        /// <summary>
        /// エモートを閉じた設定を保存します
        /// </summary>
        public void SetMatchingEmoteOpen(bool isOpen)
        {
            m_userData.isMatchingEmoteOpen = isOpen;
        }

        /// <summary>
        /// TIPSを閉じた設定を取得します
        /// </summary>
        public bool IsMatchingTipsOpen()
        {
            return m_userData.isMatchingTipsOpen;
        }

        /// <summary>
        /// TIPSを閉じた設定を保存します
        /// </summary>
        public void SetMatchingTipsOpen(bool isOpen)
        {
            m_userData.isMatchingTipsOpen = isOpen;
        }

        /// <summary>
        /// BGMを閉じた設定を取得します
        /// </summary>
        public bool IsMatchingBGMOpen()
        {
            return m_userData.isMatchingBGMOpen;
        }

        /// <summary>
        /// BGMを閉じた設定を保存します
        /// </summary>
        public void SetMatchingBGMOpen(bool isOpen)
        {
            m_userData.isMatchingBGMOpen = isOpen;
        }

        /// <summary>
        /// チームリザルトの表示コンテンツモード
        /// </summary>
        public ResultShowMode ResultShow
        {
            set
            {
                // With no data object the setter does nothing.
                if (m_userData == null)
                    return;
                // Only Normal and Detail are written. Any other ResultShowMode value leaves
                // teamResultMode unchanged.
                switch (value)
                {
                    case ResultShowMode.Normal:
                        m_userData.teamResultMode = (int)ResultShowMode.Normal;
                        break;
                    case ResultShowMode.Detail:
                        m_userData.teamResultMode = (int)ResultShowMode.Detail;
                        break;
				}
            }
            get
            {
                if (m_userData == null)
                    return ResultShowMode.Normal;
                
                // UserDataUpdater copies teamResultMode without checking it, so a loaded value can
                // be anything. Any number other than the two known modes, such as 5, reads as
                // Normal.
                switch (m_userData.teamResultMode)
                {
                    case (int)ResultShowMode.Normal:
                        return ResultShowMode.Normal;
                    case (int)ResultShowMode.Detail:
                        return ResultShowMode.Detail;
                    default:
                        return ResultShowMode.Normal;
                }
			}
        }

        /// <summary>
        /// 最終お知らせに目を通した時刻
        /// </summary>
        public long ReadLatestInformationVersion
        {
            get
            {
                // Returns 0 when m_userData is null.
                return m_userData?.latestInformationVersion ?? 0;
            }
            set
            {
                // Without a data object the new value is ignored.
                if (m_userData != null)
                {
                    m_userData.latestInformationVersion = value;
                }
            }
        }

        /// <summary>
        /// ランキングで名前を隠す
        /// </summary>
        /// <returns></returns>
        public bool GetHideNameRanking()
        {
            return m_userData.hideNameRanking;
        }
        public void SetHideNameRanking(bool flag)
        {
            m_userData.hideNameRanking = flag;
        }
        /// <summary>
        /// 対戦メンバーで名前を隠す
        /// </summary>
        /// <returns></returns>
        public bool GetHideNameBattleMember()
        {
            return m_userData.hideNameBattleMember;
        }
        public void SetHideNameBattleMember(bool flag)
        {
            m_userData.hideNameBattleMember = flag;
        }
        /// <summary>
        /// 対戦プレイヤーの名前を隠す
        /// </summary>
        /// <returns></returns>
        public bool GetHideNameBattleMyself()
        {
            return m_userData.hideNameBattleMyself;
        }
        public void SetHideNameBattleMyself(bool flag)
        {
            m_userData.hideNameBattleMyself = flag;
        }

        public override void SetDefaultData()
        {
            // Fallback name, kept when no usable nickname line is found or the file cannot be
            // read.
            string playerName = "ゲスト";
            
            // The file is looked for in the folder one level above Application.dataPath.
            var filePath = Path.Combine(Application.dataPath, "..", "patches.txt");
            try
            {
                if (File.Exists(filePath))
                {
                    var lines = File.ReadAllLines(filePath);
                    foreach (var line in lines)
                    {
                        // Every line that starts with "Nickname" is checked, so when several lines
                        // match, the last valid one wins.
                        if (line.StartsWith("Nickname"))
                        {
                            var parts = line.Split('=');
                            // Requires exactly one '='. "Nickname=abc" gives "abc", while
                            // "Nickname=a=b" splits into three parts and is skipped. The value is
                            // used as written, with no trimming.
                            if (parts.Length == 2)
                            {
                                playerName = parts[1];
                                Debug.Log($"{playerName} set as nickname.");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A read error is logged and the fallback name is kept, and the remaining defaults
                // below are still set.
                Debug.LogError($"Error reading patches.txt: {e.Message}");
            }

            m_userData = new UserData();
            m_userData.userName = playerName;
            m_userData.selectMode = (int)GameConstants.Mode.Local;
            m_userData.selectFloorID = 1;
            m_userData.selectCharacterID = 1;
            m_userData.selectBGM = 101;
            m_userData.selectPracticeModeCPULevel = 0;
            // This is the same stage name UserDataUpdater uses when a stored stage is empty.
            m_userData.selectPracticeModeStage = "Shibuya01";
            m_userData.selectPracticeModeFirstOni = false;
            m_userData.selectDressSortType = 0;
            m_userData.selectDressSortOrderType = 0;
            m_userData.sensitivity = c_defaultSensitivity;
            m_userData.headphoneVolume = c_defaultVolume;
            m_userData.autochangeskill = c_defaultAutoChangeSkill;
            m_userData.sameTeamMatching = c_defaultSameTeamMatching;
            // These three flags differ from a blank UserData, where all three start false.
            m_userData.isMatchingEmoteOpen = true;  // デフォルトは開く
            m_userData.isMatchingTipsOpen = true;   // デフォルトは開く
            m_userData.isMatchingBGMOpen = false;   // デフォルトは開かない
            m_userData.changeNameCount = 0;
            m_userData.hideNameRanking = false;
            m_userData.hideNameBattleMember = false;
            m_userData.hideNameBattleMyself = false;
        }
    }
}
