/*
 * Loads stored mission progress from JSON, then recomputes each title's all-cleared flag against
 * the mission master data. Versions above 230807 throw UserDataNotSupportException.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace ChaseGame.UserData {
    public class MissionDataUpdater {
        /// <summary>
        /// MissionDataのアップデータ
        /// </summary>
        /// <param name="version">現在のデータのバージョン</param>
        /// <param name="json">MissionDataの json</param>
        public static MissionData Update(int version, string json) {
            MissionData retUpdateData = null;
            if (version <= 230807) {
                retUpdateData = SetallCleared(JsonUtility.FromJson<MissionData>(json));
			}
			else {
				throw new UserDataNotSupportException(string.Format("MissionDataUpdater not support version {0}", version));
			}
			return retUpdateData;
		}

		/// <summary>
		/// Rechecks only titles not yet marked cleared, so a true flag is kept. A count list whose
		/// length differs from the master list is logged and left unchanged; otherwise the title is
		/// cleared only if every mission passes IsClearMission, with mission numbers starting at 1.
		/// </summary>
		static MissionData SetallCleared(MissionData missionData) {
			var missionModel = MasterDataManager.GetInstance().Mission;
			foreach (var item in missionData.titleData) {
				if (!item.allCleared)
				{
					if (item.missionCounts.Count != missionModel.GetMissionList(item.titleId).Count)
					{
						//数があっていない場合エラーならcontinueで
						Debug.LogError("MissionData is Errer");
					}
					else {
						bool allCleared = true;
						for (var i = 0; i < missionModel.GetMissionList(item.titleId).Count; i++) {
							if (!missionModel.IsClearMission(item.titleId, i+1, item.missionCounts[i])) {
								allCleared = false;
							}
						}
						item.allCleared = allCleared;
					}
				}
			}
			return missionData;
		}

	}

}
