/*
 * Counts input bursts on each call, one per action, jump or slide button reporting on, plus one
 * for the lever.
 */
using UnityEngine;


public class LeverGacha
{
    public void Check(IChaseBattleInput input, System.Action<int> callbackCount) {
        int count = 0;
        count += (input.IsActionButtonOn()) ? 1 : 0;
        count += (input.IsJumpButtonOn()) ? 1 : 0;
        count += (input.IsSlideButtonOn()) ? 1 : 0;

        Vector2 newVect = new Vector2(input.GetHorizontal(), input.GetVertical());
        // The lever scores on its first non-zero reading and on each reversal. For example, a last
        // value of (1,0) and a new value of (-1,0) give a dot product of -1, which scores, while
        // (0,1) gives 0, which does not. Readings at rest leave lastLeverVect unchanged.
        if ( float.Epsilon < newVect.sqrMagnitude )
        {
            if ( lastLeverVect.sqrMagnitude < float.Epsilon )
            {
                count++;
            }
            else if ( Vector2.Dot(lastLeverVect, newVect) < 0 )
            {
                count++;
            }
            lastLeverVect = newVect;
        }
        if ( 0 < count && callbackCount != null )
        {
            callbackCount(count);
        }
    }

    #region private

    Vector2 lastLeverVect;

    #endregion private
}
