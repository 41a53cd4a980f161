/*
 * Reports whether a jump-through point lies below a position and whether a slide-through point
 * lies above it. It sweeps spheres up and down from just above the position and reads each hit
 * collider's stage attribute.
 */
using UnityEngine;

public class ThroughObjectCheck
{


    public struct Result
    {
        // 飛び上がりしゃがみ通り抜け: ジャンプポイントを下方向に見る
        public bool jumpPointUnder;
        // 飛び上がりしゃがみ通り抜け: 滑りポイントを上方向に見る
        public bool slildingPointUpper;
    }

    public static Result IsNearThroughObj(Vector3 position)
    {

        var result = new Result();

        // Both sweeps start 0.1 above position, use radius 0.1, reach 1.2 and use layer mask 512.
        float _radius = 0.1f;
        float _checkDistanceUp = 1.2f;
        float _checkDistanceDown = 1.2f;

        // 飛び上がりしゃがみ通り抜け
        var up_start = position;
        up_start.y += 0.1f;
        var downHit = Physics.SphereCastAll(up_start, _radius, Vector3.down, _checkDistanceDown, 512);

        //上方向
        var upperHit = Physics.SphereCastAll(up_start, _radius, Vector3.up, _checkDistanceUp, 512);
        result.jumpPointUnder = false;
        result.slildingPointUpper = false;
        // Any single matching hit sets its flag, and colliders without an attribute are ignored.
        if (upperHit.Length > 0)
        {
            for (int i = 0; i < upperHit.Length; i++)
            {
                var hit = upperHit[i];
                var attr = StageObjectAttribute.FindStageObjectAttribute(hit.collider.gameObject);
                if (attr != null)
                {
                    // スライド通り抜けポイント
                    if (attr.isSlideThrough)
                    {
                        result.slildingPointUpper = true;
                    }
                }
            }
        }

        if (downHit.Length > 0)
        {
            for (int i = 0; i < downHit.Length; i++)
            {
                var hit = downHit[i];
                var attr = StageObjectAttribute.FindStageObjectAttribute(hit.collider.gameObject);
                if (attr != null)
                {
                    // ジャンプ通り抜けポイント
                    if (attr.isJumpThrough)
                    {
                        result.jumpPointUnder = true;
                    }
                }
            }
        }


        return result;
    }

}
