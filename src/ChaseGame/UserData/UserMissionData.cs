/*
 * Keeps a player's progress on missions for each title as a list of TitleData entries, each
 * holding one counter per mission at index mission id minus one. An entry is created on first use
 * from the master mission model's mission count for that title. AddMissionCount and
 * SetMissionCount both cap the stored counter at the mission's target from master data. The clear
 * checks pass stored counters back to master data to judge each mission. AddMissionTypeCount walks
 * the mission page list from system data and only counts titles whose prerequisite titles are all
 * clear.
 */
using System.Linq;
using UnityEngine;

namespace ChaseGame.UserData
{
    public class UserMissionData : BaseXrpcUseSingleData<MissionData>
    {
        public override string DataTypeName { get; } = "UserMissionData";
        protected override int LatestVersion { get; } = 230807;

        public UserMissionData()
        {
            SetDefaultData();
        }

        /// <summary>
        /// Returns quietly when no data is held, and adds an entry only when none exists for this
        /// title id, so repeated calls never create duplicates.
        /// </summary>
        public void AddTitleData(int titleId)
        {
            if (m_userData == null)
            {
                return;
            }

            var titleData =
                m_userData.titleData.FirstOrDefault(x => x.titleId == titleId);
            if (titleData == null)
            {
                MissionModel missionModel = MasterDataManager.GetInstance().Mission;
                m_userData.titleData.Add(new TitleData(titleId, missionModel.GetMissionListCount(titleId)));
            }
        }

        public TitleData GetTitleData(int titleId)
        {
            TitleData titleData =
                m_userData.titleData.FirstOrDefault(x => x.titleId == titleId);
            return titleData;
        }

        /// <summary>
        /// Mission ids are 1-based, so mission 1 reads index 0.
        /// </summary>
        public int GetMissionCount(int titleId, int missionId)
        {
            TitleData titleData =
                m_userData.titleData.FirstOrDefault(x => x.titleId == titleId);
            if (titleData == null)
            {
                return 0;
            }
            return titleData.missionCounts[missionId - 1];
        }

        public bool IsAllClear(int titleId)
        {
            TitleData titleData =
                m_userData.titleData.FirstOrDefault(x => x.titleId == titleId);
            if (titleData == null)
            {
                return false;
            }

            titleData = GetTitleData(titleId);

            // The loop index is 0-based, but master data expects 1-based ids, hence missionId + 1.
            // One unmet mission makes the title not all clear, and a title with no counters counts
            // as all clear.
            for (int missionId = 0; missionId < titleData.missionCounts.Count; ++missionId)
            {
                if (MasterDataManager.GetInstance().Mission.IsClearMission(titleId,
                        missionId + 1, titleData.missionCounts[missionId]) == false)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the stored flag written by SetAllCleared, which is separate from the result
        /// IsAllClear computes.
        /// </summary>
        public bool GetAllCleared(int titleId)
        {
            TitleData titleData =
                m_userData.titleData.FirstOrDefault(x => x.titleId == titleId);
            if (titleData == null)
            {
                return false;
            }

            return titleData.allCleared;
        }

        public bool IsClearMission(int titleId, int missionId)
        {
            TitleData titleData =
                m_userData.titleData.FirstOrDefault(x => x.titleId == titleId);
            if (titleData == null)
            {
                return false;
            }

            int count = titleData.missionCounts[missionId - 1];

            return MasterDataManager.GetInstance().Mission.IsClearMission(titleId, missionId, count);
        }

        public void AddMissionCount(int titleId, int missionId, int add)
        {
            // Progress is ignored during a private match and when the session has no card entry.
            if (TestModeSkeleton.CabinetManager.Game.unSaveData.PrivateMatch == TestModeSkeleton.CabinetDef.GameOptionsDef.PrivateMatch.On)
            {
                return;
            }

            if (UJKPlaySession.Instance.isCardEntry == false)
            {
                return;
            }

            var titleData = m_userData.titleData.FirstOrDefault(x => x.titleId == titleId);
            if (titleData == null)
            {
                AddTitleData(titleId);
                titleData = m_userData.titleData.FirstOrDefault(x => x.titleId == titleId);
            }

            // Adds first and clamps afterwards: with a target of 10, a stored value of 8 and add
            // 5, the counter becomes 13 and is then set to 10.
            titleData.missionCounts[missionId - 1] += add;

            MissionParam missionParam = MasterDataManager.GetInstance().Mission.GetMissionData(titleId, missionId);
            if (missionParam.count <= titleData.missionCounts[missionId - 1])
            {
                titleData.missionCounts[missionId - 1] = (int)missionParam.count;
            }
        }

        /// <summary>
        /// Returns true when master reward data lists no prerequisite titles. Otherwise every
        /// listed title must pass IsAllClear.
        /// </summary>
        public bool IsAbletoTryMission(int titleId)
        {
            foreach (var clearedTitle in MasterDataManager.GetInstance().MissionReward.GetClearedTitle(titleId))
            {
                if (!IsAllClear(clearedTitle))
                {
                    return false;
                }
            }
            return true;
        }

        public void AddMissionTypeCount(MissionParam.MISSION_TYPE type, int count = 1)
        {
            MissionModel model = MasterDataManager.GetInstance().Mission;

            // Without a mission config in system data nothing is counted.
            if (SystemDataManager.Instance.Mission == null)
            {
                return;
            }

            foreach (var titleId in SystemDataManager.Instance.Mission.missionPageList)
            {
                if (IsAbletoTryMission(titleId))
                {
                    var titleData = m_userData.titleData.FirstOrDefault(x => x.titleId == titleId);
                    if (titleData == null)
                    {
                        AddTitleData(titleId);
                        titleData = m_userData.titleData.FirstOrDefault(x => x.titleId == titleId);
                    }
                    // Missions are matched by their master-data type. Each match goes through
                    // AddMissionCount, so the private match and card entry checks and the clamp
                    // apply to every mission.
                    for (var missionId = 1; missionId <= titleData.missionCounts.Count; missionId++)
                    {
                        var missionType = model.GetMissionType(titleId, missionId);
                        if (type == missionType)
                        {
                            AddMissionCount(titleData.titleId, missionId, count);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called by the constructor, so every instance starts with an empty title list.
        /// </summary>
        public override void SetDefaultData()
        {
            m_userData = new MissionData();
            m_userData.titleData = new global::System.Collections.Generic.List<TitleData>();
        }

        public void SetAllCleared(int titleId, bool flag)
        {
            TitleData titleData =
                m_userData.titleData.FirstOrDefault(x => x.titleId == titleId);
            if (titleData == null)
            {
                return;
            }

            titleData.allCleared = flag;
        }

        /// <summary>
        /// Unlike AddMissionCount, this skips the private match and card entry checks and
        /// overwrites the counter instead of adding. It returns without writing if the entry still
        /// cannot be found after creation.
        /// </summary>
        public void SetMissionCount(int titleId, int missionId, int count)
        {
            var titleData = m_userData.titleData.FirstOrDefault(x => x.titleId == titleId);
            if (titleData == null)
            {
                AddTitleData(titleId);
                titleData = m_userData.titleData.FirstOrDefault(x => x.titleId == titleId);

                if (titleData == null) { return; }
            }

            titleData.missionCounts[missionId - 1] = count;

            MissionParam missionParam = MasterDataManager.GetInstance().Mission.GetMissionData(titleId, missionId);
            if (missionParam.count <= titleData.missionCounts[missionId - 1])
            {
                titleData.missionCounts[missionId - 1] = (int)missionParam.count;
            }
        }

        /// <summary>
        /// Data whose type name differs is ignored. Otherwise the stored version and JSON go to the
        /// updater, and its result replaces all current data.
        /// </summary>
        public override void LoadData(JALTEDOR.OblazaXrpcModuleTypes.UserJsonData data)
        {
            if (data.datatype == DataTypeName)
            {
                m_userData = MissionDataUpdater.Update(data.version, data.jsondata);
            }
        }
    }
}
