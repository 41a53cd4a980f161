/*
 * Turns gamepad stick input into movement relative to the main camera's facing on the flat ground
 * plane. The horizontal and vertical values each recompute the full vector.
 */
using UnityEngine;

public class LocalPlayerInput : ChaseBattleInputGamePad
{
    public override float GetHorizontal() {
        return CalcMoveVector().x;
    }
    public override float GetVertical() {
        return CalcMoveVector().z;
    }

    private Vector3 CalcMoveVector()
    {
        var inputVec = new Vector3(base.GetHorizontal(), 0, base.GetVertical());
        
        Vector3 forward = Camera.main.transform.forward;
        // Flattening removes the camera's pitch. When the camera looks straight down, the result
        // is zero and all movement is dropped.
        forward.y = 0;
        forward.Normalize();

        if (forward.sqrMagnitude < float.Epsilon)
        {
            return Vector3.zero;
        }

        Vector3 frontVec = forward * inputVec.z;
        // The cross product of up and forward is the camera's right on the ground plane, so
        // positive horizontal input moves right on screen.
        Vector3 sideVec = Vector3.Cross(Vector3.up, forward) * inputVec.x;

        return frontVec + sideVec;
    }
}
