/*
 * Converts stored play data into the current PlayData, with one rule per version range and an
 * exception for any version above 230725.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace ChaseGame.UserData {
    public static class PlayDataUpdater {
        /// <summary>
        /// PlayDataのアップデータ
        /// </summary>
        /// <param name="version">現在のデータのバージョン</param>
        /// <param name="json">PlayDataの json</param>
        public static PlayData Update(int version, string json) {
            PlayData retUpdateData = null;

            // Only eventPlayCount survives; every other field takes the constructor default, and
            // acceptVersion is set to 1.
            if (version <= 211007) {
                PlayData v=JsonUtility.FromJson<PlayData>(json);
                retUpdateData = new PlayData() {
                    eventPlayCount = v.eventPlayCount,
                    acceptVersion = 1
                };
            }
            else if (230106 >= version) {
                // Both login streak counters go up by one during conversion; e.g. 4 becomes 5.
                retUpdateData = JsonUtility.FromJson<PlayData>(json);

                //連続ログイン日数加算
                retUpdateData.continueLoginCount++;
                retUpdateData.maxContinueLoginCount++;
            }
            //更新なし
            else if (230725 >= version) {
                retUpdateData = JsonUtility.FromJson<PlayData>(json);
            }

            else {
                throw new UserDataNotSupportException(string.Format("PlayDataUpdater not support version {0}", version));
            }
            return retUpdateData;
        }
    }

}
