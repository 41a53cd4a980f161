/*
 * Nests a second EventDataBase and Event2301Data inside EventData220117 so they do not clash with
 * the same-named types in ChaseGame.UserData; this base holds only its own Version constant, with
 * no progress, count or dirty.
 */
using System;
using UnityEngine;

namespace ChaseGame.UserData{
    public class EventData220117
    {
        /// <summary>
        /// イベント基底クラス
        /// </summary>
        public class EventDataBase
        {
            public const int Version = 221003;
        }

        /// <summary>
        /// 2201イベント保存用クラス
        /// </summary>
        [Serializable]
        public class Event2301Data : EventDataBase
        {
            public int runDistance;        //ゲートボール飛ばした量
            public bool isStartEvent;           //イベントを開始しているか
            public Event2301Data()
            {
                this.runDistance = 0;
                this.isStartEvent = false;
            }
        }
    }
}
