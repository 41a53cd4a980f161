/*
 * Hides the weapon objects while the body animator's base layer is in, or moving into, a draw,
 * lose or emote state, and shows them otherwise. WeaponObject2 is switched together with
 * WeaponObject, and only when WeaponObject's state has to change.
 */
using UnityEngine;

using System.Collections.Generic;

using ChaseGame;


public class PlayerCharaWeaponDisplay : MonoBehaviour
{

    public Animator AnimatorBody;

    public GameObject WeaponObject;
    public GameObject WeaponObject2;

    
    void OnDestroy()
    {
        AnimatorBody = null;
        WeaponObject = null;
        WeaponObject2 = null;
    }

    void LateUpdate()
    {
        // Nothing happens until both the animator and the first weapon are assigned.
        if (AnimatorBody == null || WeaponObject == null)
        {
            return;
        }


        List<int> stateHashs = GetStateHash();

        bool bDisp = true;
        foreach (int _hash in stateHashs)
        {
            if (_hash == PlayerCharaStateKey.STATE_HASH_DRAW
                || _hash == PlayerCharaStateKey.STATE_HASH_LOSE
                || _hash == PlayerCharaStateKey.STATE_HASH_EMOTE1
                || _hash == PlayerCharaStateKey.STATE_HASH_EMOTE2
                || _hash == PlayerCharaStateKey.STATE_HASH_EMOTE1_LOOP
                || _hash == PlayerCharaStateKey.STATE_HASH_EMOTE2_LOOP
                )
            {
                bDisp = false;
                break;
            }
        }

        if ((WeaponObject.activeSelf == true && bDisp == false) || (WeaponObject.activeSelf == false && bDisp == true))
        {
            WeaponObject.SetActive(bDisp);

            if (WeaponObject2 != null)
            {
                WeaponObject2.SetActive(bDisp);
            }
        }
    }


    /// <summary>
    /// Returns the current state hash, preceded by the next state hash while a transition is under
    /// way; without a transition, the next-state info has zero length and is skipped.
    /// </summary>
    private List<int> GetStateHash()
    {
        List<int> ret = new List<int>();

        AnimatorStateInfo asi = AnimatorBody.GetNextAnimatorStateInfo(0);
        if (asi.length != 0.0f)
        {
            ret.Add(asi.fullPathHash);
        }

        asi = AnimatorBody.GetCurrentAnimatorStateInfo(0);
        ret.Add(asi.fullPathHash);

        return ret;
    }
}
