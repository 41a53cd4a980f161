/*
 * Models a sphere as a circle on the XZ plane, plus a vertical band of one radius above and below
 * its centre, for CPU path checks. Renew reads centre, radius and eight evenly spaced corners from
 * the transform. The point and segment tests compare squared distances with the squared radius.
 * CalcCornersForReplace returns a chain of corners around the circle at the start point's height.
 * The returned list is the same instance each call and is cleared by the next call, so callers
 * keep a copy if they need it longer.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sphere obstacle for CPU pathing, flattened onto the XZ plane as a circle. Renew must run before
/// any query; until then every test returns false.
/// </summary>
public class CpuSphereObstacle : MonoBehaviour, ICpuObstacle
{
    /// <summary>迂回用に円周上へ置く角の数</summary>
    private const int CORNER_COUNT = 8;

    private List<Vector2> cornersOnPlane = new List<Vector2>();
    private List<Vector3> replaceCornersOnObstacles = new List<Vector3>();
    private Vector2 center;
    private float centerY;
    private float radius;

    public int Id { get; set; }

    private void OnDestroy()
    {
        cornersOnPlane = null;
        replaceCornersOnObstacles = null;
    }

    /// <summary>
    /// Rebuilds centre, radius and the corners on the circle from the current transform.
    /// </summary>
    public void Renew()
    {
        Vector3 scale = transform.lossyScale;
        // Half the largest world-scale axis, so a scale of (2, 4, 3) gives a radius of 2.
        radius = Mathf.Max(scale.x, Mathf.Max(scale.y, scale.z)) / 2;
        center = new Vector2(transform.position.x, transform.position.z);
        centerY = transform.position.y;
        cornersOnPlane.Clear();
        for (int i = 0; i < CORNER_COUNT; i++)
        {
            // Corner i lies at 45° times i, starting on +X.
            float rad = Mathf.PI * 2 * i / CORNER_COUNT;
            cornersOnPlane.Add(center + new Vector2(Mathf.Cos(rad), Mathf.Sin(rad)) * radius);
        }
    }

    private bool IsInHeight(float y)
    {
        // Strict bounds: a y of exactly centreY plus or minus radius counts as outside.
        return centerY - radius < y && y < centerY + radius;
    }

    public bool IsTargetPointExistInObstacle(Vector3 point)
    {
        if (cornersOnPlane == null || cornersOnPlane.Count <= 0 || !IsInHeight(point.y))
        {
            return false;
        }
        return (new Vector2(point.x, point.z) - center).sqrMagnitude < radius * radius;
    }

    public bool IsLinePassingThroughObstacle(Vector3 startPoint, Vector3 endPoint)
    {
        if (cornersOnPlane.Count <= 0 || !IsInHeight(startPoint.y) || !IsInHeight(endPoint.y))
        {
            return false;
        }
        // 線分上で中心に最も近い点までの距離で判定する
        Vector2 start = new Vector2(startPoint.x, startPoint.z);
        Vector2 line = new Vector2(endPoint.x, endPoint.z) - start;
        // t projects the centre onto the segment, clamped to its ends; a zero-length segment uses
        // its start. Example: start (-2,0), end (2,0), centre (0,1): t = 8/16 = 0.5, closest point
        // (0,0), distance² 1.
        float t = line.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(center - start, line) / line.sqrMagnitude) : 0;
        return (start + line * t - center).sqrMagnitude < radius * radius;
    }

    /// <summary>
    /// Walks the circle's corners from the one nearest the start to the one nearest the end, the
    /// shorter way round.
    /// </summary>
    public List<Vector3> CalcCornersForReplace(Vector3 startPoint, Vector3 endPoint)
    {
        replaceCornersOnObstacles.Clear();
        int cur = NearCornerIndex(startPoint);
        int target = NearCornerIndex(endPoint);
        // Example: cur 7 and target 1 give diff 2, so step +1 walks 7, 0, 1; cur 1 and target 7
        // give diff 6, so step -1 walks 1, 0, 7. A diff of 4 goes +1.
        int diff = (target - cur + CORNER_COUNT) % CORNER_COUNT;
        int step = diff <= CORNER_COUNT / 2 ? 1 : -1;
        // Adding CORNER_COUNT keeps the index non-negative when stepping -1 from 0; equal start
        // and end corners yield one corner.
        for (int i = cur; ; i = (i + step + CORNER_COUNT) % CORNER_COUNT)
        {
            replaceCornersOnObstacles.Add(new Vector3(cornersOnPlane[i].x, startPoint.y, cornersOnPlane[i].y));
            if (i == target)
            {
                break;
            }
        }
        return replaceCornersOnObstacles;
    }

    private int NearCornerIndex(Vector3 pos)
    {
        Vector2 pos2 = new Vector2(pos.x, pos.z);
        int index = 0;
        float min = float.MaxValue;
        for (int i = 0; i < cornersOnPlane.Count; i++)
        {
            float d = (pos2 - cornersOnPlane[i]).sqrMagnitude;
            // Strict comparison keeps the lowest index on ties.
            if (d < min)
            {
                min = d;
                index = i;
            }
        }
        return index;
    }
}
