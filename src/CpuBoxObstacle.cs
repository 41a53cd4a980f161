/*
 * Models a box obstacle for CPU logic as a rectangle on the XZ plane plus a vertical band of ±
 * height around the transform's Y. Renew rebuilds the four world-space corners from the transform
 * and must run before the queries, which return false while the corner list is empty. The point
 * and segment queries first reject by height, then count crossings against the rectangle's edges
 * with IsCrossingLines. CalcCornersForReplace walks from the corner nearest the start to the
 * corner nearest the end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CpuBoxObstacle : MonoBehaviour, ICpuObstacle
{
    /// <summary>
    /// OnDestroyにてnullに変更する変数
    /// </summary>
    private List<Vector2> localVertexPosOnPlane = new List<Vector2>();

    /// <summary>
    /// OnDestroyにてnullに変更する変数
    /// </summary>
    private List<Vector3> replaceCornersOnObstacles = new List<Vector3>();
    public int Id { get; set; }

    private float height;
    private void OnDestroy()
    {
        localVertexPosOnPlane = null;
        replaceCornersOnObstacles = null;
    }
    public void Renew()
    {
        localVertexPosOnPlane.Clear();
        Vector3 plusScale = transform.lossyScale;
        plusScale /= 2;
        // Example: lossyScale (2,4,6) halves to (1,2,3), so height is 2 and the corners start as
        // (-1,-3),(-1,3),(1,3),(1,-3), in order around the rectangle.
        height = plusScale.y;
        localVertexPosOnPlane.Add(new Vector2(-plusScale.x, -plusScale.z));
        localVertexPosOnPlane.Add(new Vector2(-plusScale.x, plusScale.z));
        localVertexPosOnPlane.Add(new Vector2(plusScale.x, plusScale.z));
        localVertexPosOnPlane.Add(new Vector2(plusScale.x, -plusScale.z));
        //回転してからObstacleの正方形を回す
        float yAngle = transform.eulerAngles.y;
        // Only the Y angle is used, so tilt around X or Z does not affect the corners.
        Quaternion rotation = Quaternion.Euler(new Vector3(0, yAngle, 0));
        for (int i = 0; i < localVertexPosOnPlane.Count; i++)
        {
            // Rotation is about the origin and happens before the position is added; adding the
            // position first would swing the corners around the world origin instead of the box
            // centre.
            localVertexPosOnPlane[i] = ConvertVector2(rotation*ConvertVector3(localVertexPosOnPlane[i]));
        }
        Vector3 nowPosition = transform.position;
        for (int i = 0;i<localVertexPosOnPlane.Count; i++)
        {
            localVertexPosOnPlane[i] += ConvertVector2(nowPosition);
        }
    }
    public bool IsTargetPointExistInObstacle(Vector3 point)
    {
        if (localVertexPosOnPlane == null || localVertexPosOnPlane.Count <= 0)
        {
            return false;
        }

        //ポイントのYが範囲外なら即はじく
        float currentPosY = transform.position.y;
        // Bounds are strict: a point exactly at the top or bottom of the band counts as outside.
        if (point.y <= currentPosY-height || currentPosY+height <= point.y)
        {
            return false;
        }
        Vector2 point2 = ConvertVector2(point);
        Vector2 rightIfinitePoint = point2;
        // The test segment runs 50 units in +X from the point; an odd number of edge crossings
        // means the point is inside the rectangle.
        rightIfinitePoint.x += 50.0f;
        
        int crossCount = 0;
        for (int i = 1; i< localVertexPosOnPlane.Count; i++)
        {
            if (IsCrossingLines(point2, rightIfinitePoint, localVertexPosOnPlane[i - 1], localVertexPosOnPlane[i]))
            {
                crossCount++;
            }
        }
        if (IsCrossingLines(point2, rightIfinitePoint, localVertexPosOnPlane[localVertexPosOnPlane.Count-1],localVertexPosOnPlane[0]))
        {
            crossCount++;
        }
        // Example with the corners above: point (0,0) crosses only the edge from (1,3) to (1,-3),
        // count 1, so inside; point (5,0) crosses nothing and is outside.
        return crossCount%2 == 1 ? true : false;

    }
    public bool IsLinePassingThroughObstacle(Vector3 startPoint, Vector3 endPoint)
    {
        if (localVertexPosOnPlane.Count <= 0)
        {
            Debug.LogWarning($"{GetType()} 計算用のコーナーが設定されていないためこのオブジェクトはCPUに無視されます");
            return false;
        }

        float currentPosY = transform.position.y;
        // Both endpoints must lie strictly inside the height band; if either is outside, the
        // segment is reported as not passing through.
        if (startPoint.y <= currentPosY - height || currentPosY + height <= startPoint.y)
        {
            return false;
        }
        if (endPoint.y <= currentPosY - height || currentPosY + height <= endPoint.y)
        {
            return false;
        }

        Vector2 startPoint2 = ConvertVector2(startPoint);
        Vector2 endPoint2 = ConvertVector2(endPoint);

        int crossCount = 0;
        for (int i = 1; i < localVertexPosOnPlane.Count; i++)
        {
            if (IsCrossingLines(startPoint2, endPoint2, localVertexPosOnPlane[i - 1], localVertexPosOnPlane[i]))
            {
                crossCount++;
            }
        }
        if (IsCrossingLines(startPoint2, endPoint2, localVertexPosOnPlane[localVertexPosOnPlane.Count- 1], localVertexPosOnPlane[0]))
        {
            crossCount++;
        }
        // Any edge crossing counts; a segment lying wholly inside the rectangle crosses no edge
        // and yields false.
        return crossCount > 0 ? true : false;

    }
    /// <summary>
    /// 2本の線分が交差しているかどうかチェックするメソッド
    /// </summary>
    /// <param name="line1StartPoint"></param>
    /// <param name="line1EndPoint"></param>
    /// <param name="line2StartPoint"></param>
    /// <param name="line2EndPoint"></param>
    /// <returns></returns>
    private bool IsCrossingLines(Vector2 line1StartPoint,Vector2 line1EndPoint,Vector2 line2StartPoint,Vector2 line2EndPoint)
    {
        //2次元ベクトルの外積
        Func<Vector2, Vector2, float> outer = (Vector2 line1, Vector2 line2) => line1.x * line2.y - line1.y * line2.x;

        //判定する2つの線の開始地点と終了地点のベクトルを取ります。
        Vector2 vector1 = line1EndPoint - line1StartPoint;
        Vector2 vector2 = line2EndPoint - line2StartPoint;

        //外積をとるので方向さえ逆なら交差を判定できる
        bool cross1 = outer(vector1, line2StartPoint - line1StartPoint) * outer(vector1, line2EndPoint - line1StartPoint) < 0;
        bool cross2 = outer(vector2, line1StartPoint - line2StartPoint) * outer(vector2, line1EndPoint - line2StartPoint) < 0;

        return cross1 & cross2;
    }
    /// <summary>
    /// y座標が不要になる平面化を行う
    /// </summary>
    /// <param name="vect3"></param>
    /// <returns></returns>
    private Vector2 ConvertVector2(Vector3 vect3)
    {
        return new Vector2(vect3.x, vect3.z);
    }
    /// <summary>
    /// 平面上のy座標を3次元のz座標に変換する
    /// </summary>
    /// <param name="vect2"></param>
    /// <returns></returns>
    private Vector3 ConvertVector3(Vector2 vect2)
    {
        return new Vector3(vect2.x,0,vect2.y);
    }
    /// <summary>
    /// ObstacleでReplacePointから一番近い角を計算し、一番近い角からCPUの目標地点の近くの角まで角を縫って行くための情報を返す
    /// </summary>
    /// <param name="startPoint"></param>
    /// <param name="endPoint"></param>
    /// <returns></returns>
    public List<Vector3> CalcCornersForReplace(Vector3 startPoint,Vector3 endPoint)
    {
        replaceCornersOnObstacles.Clear();
        // Both indices come from squared XZ distance, so the heights of startPoint and endPoint do
        // not change which corners are picked.
        int curVtxIndex = NearVectexIndex(startPoint);
        int targVtxIndex = NearVectexIndex(endPoint);
        //インデックスの差が半周を超える場合は逆回りの方が近い
        bool isDirectionRevertByAngle = Mathf.Abs(curVtxIndex - targVtxIndex) > localVertexPosOnPlane.Count / 2;
        int turnDirection = targVtxIndex - curVtxIndex > 0 ? 1 : -1;
        turnDirection *= isDirectionRevertByAngle ? -1 : 1;
        for (int i = curVtxIndex; ; i += turnDirection)
        {
            // The index wraps at both ends after each step, so stepping -1 from 0 lands on the
            // last corner.
            if (i < 0)
            {
                i = localVertexPosOnPlane.Count - 1;
            }
            else if (localVertexPosOnPlane.Count <= i)
            {
                i = 0;
            }


            Vector3 cornerPoint = ConvertVector3(localVertexPosOnPlane[i]);
            cornerPoint.y = startPoint.y;

            // A repeated corner ends the walk even if the target was not reached.
            if (replaceCornersOnObstacles.Contains(cornerPoint))
            {
                break;
            }
            replaceCornersOnObstacles.Add(cornerPoint);
            if (i == targVtxIndex)
            {
                break;
            }
        }
        return replaceCornersOnObstacles;
    }
    private int NearVectexIndex(Vector3 startPos)
    {
        float minSqrLength = float.MaxValue;
        // Ties keep the lower index because the comparison is strict; an empty list returns 0.
        int minSqrLengthIndex = 0;
        for (int i = 0; i < localVertexPosOnPlane.Count; i++)
        {
            Vector2 vect2 = localVertexPosOnPlane[i];
            float distance = (ConvertVector2(startPos) - vect2).sqrMagnitude;
            if (minSqrLength > distance)
            {
                minSqrLength = distance;
                minSqrLengthIndex = i;
            }
        }
        return minSqrLengthIndex;
    }
}
