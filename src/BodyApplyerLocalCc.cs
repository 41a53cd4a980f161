/*
 * Static helpers for a CharacterController: ForceSet moves its transform directly, and Move
 * applies velocity with gravity, rotation and height.
 */
using UnityEngine;

public class BodyApplyerLocalCc
{
    public static void ForceSet(CharacterController body, Vector3 position, Quaternion rotation)
    {
        body.transform.SetPositionAndRotation(position, rotation);
    }

    public static void Move(CharacterController body, Vector3 velocity, Quaternion rotation, float height, float deltaTime)
    {
        var nextVelocity = velocity;
        // A non-positive vertical request keeps the controller's current vertical speed, so a fall
        // carries on.
        if (nextVelocity.y < float.Epsilon)
        {
            nextVelocity.y = body.velocity.y;
        }
        // Gravity of 20 per second squared; with deltaTime 0.02 this removes 0.4.
        nextVelocity.y -= 20f * deltaTime;
        body.Move(nextVelocity * deltaTime);

        body.transform.rotation = rotation;

        body.height = height;

        var pos = body.center;
        // A center at half height keeps the capsule's bottom at the transform origin.
        pos.y = height * 0.5f;

        body.center = pos;
    }
}
