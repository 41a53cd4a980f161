/*
 * Holds two chat icon constants: a maximum count and an error ID.
 */
using UnityEngine;

namespace ChaseGame.UserData
{
    public class UserDataConstants : MonoBehaviour
    {
        public const int chatIconMaxNum = 8;
        public const int chatIconErrorID = -1;
    }
}
