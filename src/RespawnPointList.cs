/*
 * Inspector-built list of respawn point sets. Each set holds three points that can be read by
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

public class RespawnPointList : MonoBehaviour
{
    [System.Serializable]
    public class PointSet
    {
        public const int POINT_COUNT = 3;

        public ChaseGame.RespawnPoint point1;
        public ChaseGame.RespawnPoint point2;
        public ChaseGame.RespawnPoint point3;

        /// <summary>
        /// The index wraps modulo 3, so index 4 returns point2. A negative index leaves a negative
        /// remainder (-1 for -1), which reaches default and throws.
        /// </summary>
        public ChaseGame.RespawnPoint this[int idx]
        {
            get
            {
                idx = idx % POINT_COUNT;
                switch (idx)
                {
                    case 0: return point1;
                    case 1: return point2;
                    case 2: return point3;
                    default:
                        throw new System.Exception();
                }
            }
        }
    }

    [SerializeField]
    private PointSet[] respawnList;

    public PointSet[] List
    {
        get
        {
            return respawnList;
        }
    }
}
