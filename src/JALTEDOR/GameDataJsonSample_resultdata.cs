using System;
using UnityEngine;

namespace JALTEDOR
{
    /// <summary>
    /// Serialized by JsonUtility into the scoretest record, so field names become the JSON keys the
    /// server stores.
    /// </summary>
    [Serializable]
    public class GameDataJsonSample_resultdata
    {
        /// <summary>
        /// プレイヤースコア
        /// </summary>
        public int score;
        /// <summary>
        /// 達成回数
        /// </summary>
        public int count;
    }
}
