/*
 * Marks a spawn location for one side, chosen in the inspector, and stores the ID passed to Init.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
namespace ChaseGame
{
    public class RespawnPoint : MonoBehaviour
    {
        [SerializeField] private User FUser;

        const float DEFAULT_DISAPPEAR_TIME = 5.0f;

        public enum User { unknown, Chaser, Getter }

        public User GetUser => FUser;

        public int RespawnPointID { get; private set; }

        float m_disappearTime = DEFAULT_DISAPPEAR_TIME;

        /// <summary>
        /// This is true only once the timer differs from its 5.0 default.
        /// </summary>
        public bool IsUsed => (m_disappearTime != DEFAULT_DISAPPEAR_TIME);

        public void Init(int playerID)
        {
            this.RespawnPointID = playerID;
        }
        
        public void Hidden(bool hidden)
        {
            

        }
    }
}
