/*
 * Static helpers that write a Rigidbody's pose and velocity directly, or zero its linear and
 * angular velocity.
 */
using UnityEngine;

public class BodyApplyerLocalRb
{
    public static void ForceSet(Rigidbody body, Vector3 position, Quaternion rotation)
    {
        body.position = position;
        body.rotation = rotation;
    }

    public static void Move(Rigidbody body, Vector3 velocity, Quaternion rotation, float? fallVelocityMin = null)
    {
        var nextVelocity = velocity;
        if (nextVelocity.y < float.Epsilon)
        {
            // The current vertical speed is kept and clamped from below by fallVelocityMin when
            // one is given; body -15 with a minimum of -10 gives -10.
            nextVelocity.y = fallVelocityMin == null ? body.velocity.y : Mathf.Max(body.velocity.y, fallVelocityMin.Value);
        }
        body.velocity = nextVelocity;
        body.rotation = rotation;
    }

    public static void Stop(Rigidbody body)
    {
        body.velocity = Vector3.zero;
        body.angularVelocity = Vector3.zero;
    }
}
