/*
 * Decides whether a position counts as standing on ground by sweeping a small sphere downward and
 * keeping the closest usable hit. Surfaces with no stage attributes still count as ground but get
 * no flags. The result carries distance-based states (near ground, grounded) and, only when
 * grounded, the contact point, collider and flags read from the stage object's attributes.
 */
using UnityEngine;

public class GroundedCheck
{
    /// <summary>
    /// Every field is reset in IsGrounded before any hit is examined, so callers can read all of
    /// them on any result.
    /// </summary>
    public struct Result
    {
        public bool granded;
        public bool nearGround;
        public bool inWater;
        public bool onWall;
        public bool onSlowMoveObj;
        public bool onNotJumpableObj;
        public bool onJumpThroughObj;
        public Vector3 position;
        public Vector3 contactPoint;
        public Collider collider;
    }
        
    private const float GroundCheckRadius = 0.1f;
    private const float GroundCheckOffset = 0.25f;

    //playerControllerに接地していないときStandに移らないようにFeetThroule状態も見ている。
    private const float GroundCheckLength = 0.8f + GroundCheckOffset;

    //スロープの角度が大きい時に認識できなくなるので少し大きめに設定。
    private const float GrandedCheckLength = 0.2f;

    /// <summary>
    /// Only colliders on the layers in this mask are swept.
    /// </summary>
    private const int GroundCheckLayerMask = 512;

    public static Result IsGrounded(Vector3 position)
    {
        Result r;

        Vector3 pos = position;
        // Starting the sweep above the feet catches ground that the position has already sunk into
        // slightly.
        pos.y += GroundCheckOffset;
        var hits = Physics.SphereCastAll(pos, GroundCheckRadius, Vector3.down, GroundCheckLength, GroundCheckLayerMask);

        r.position = position;
        r.contactPoint = Vector3.zero;
        r.granded = false;
        r.nearGround = false;
        r.onWall = false;
        r.inWater = false;
        r.onSlowMoveObj = false;
        r.onNotJumpableObj = false;
        r.onJumpThroughObj = false;
        r.collider = null;

        RaycastHit closest;
        closest = new RaycastHit();
        closest.distance = float.MaxValue;

        for (int i = 0; i < hits.Length; ++i)
        {
            RaycastHit hit = hits[i];
            if (hit.collider.isTrigger) continue;
            
            // A dot product of 0.5 or less means the surface is tilted 60 degrees or more from
            // flat, so walls and steep slopes are skipped.
            if (Vector3.Dot(Vector3.up, hit.normal) <= 0.5f) continue;

            if (closest.distance > hit.distance)
            {
                closest = hit;
            }
        }

        if (closest.collider != null)
        {
            if (!closest.collider.isTrigger)
            {
                r.nearGround = true;
                
                // The offset is removed so that the distance is measured from the original
                // position. For example, a hit at 0.4 gives 0.15, which is grounded. A hit at 0.6
                // gives 0.35, which is only near ground.
                float dis = closest.distance - GroundCheckOffset;
                if (dis < 0f) dis = 0f;

                r.granded = dis <= GrandedCheckLength;
                var stageObjectAttr = StageObjectAttribute.FindStageObjectAttribute(closest.collider.gameObject);
                // Flags come only from a grounded hit, so a near-ground result never reports water
                // or a wall.
                if (r.granded && stageObjectAttr != null )
                {
                    r.onWall = stageObjectAttr.type == StageObjectType.Wall;
                    r.inWater = stageObjectAttr.materialType == StageObjectMaterial.Water;
                    r.onJumpThroughObj = stageObjectAttr.isJumpThrough;
                    r.onNotJumpableObj = stageObjectAttr.isNotJumpable;
                    r.onSlowMoveObj = stageObjectAttr.slowMove;
                }
                    
                if (r.granded)
                {
                    r.contactPoint = closest.point;
                    r.collider = closest.collider;
                }
            }
        }

        return r;
    }
}
