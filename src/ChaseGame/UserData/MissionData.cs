/*
 * Serializable records of mission progress: MissionData holds a list of TitleData, each with a
 * title ID, per-mission counts and an all-cleared flag.
 */
using System;
using System.Collections.Generic;

namespace ChaseGame.UserData {
	[Serializable]
	public class MissionBase {
	}
	[Serializable]
	public class TitleData: MissionBase{
		public int titleId;
		public List<int> missionCounts;
		public bool allCleared;


        /// <summary>
        /// .
        /// \~english
        /// Constructor
        /// \~
        /// </summary>
        public TitleData() {
			titleId = -1;
			missionCounts=new List<int>();
			allCleared = true;
        }
		/// <summary>
		/// Starts with size zero counts and not cleared; e.g. size 3 gives [0, 0, 0].
		/// </summary>
		public TitleData(int id,int size) {
			titleId = id;
			missionCounts=new List<int>(new int[size]);
			allCleared = false;
        }
		
    }
	[Serializable]
    public class MissionData {
        public const int Version = 230807;
        
		public List<TitleData> titleData=new List<TitleData>();
	}
}
