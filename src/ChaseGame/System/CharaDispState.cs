/*
 * Character display state, Hito or Oni; Max is the count of states, two.
 */
using UnityEngine;

namespace ChaseGame.System
{
    public enum CharaDispState
    {
        Hito,
        Oni,
        Max,
    }
}
