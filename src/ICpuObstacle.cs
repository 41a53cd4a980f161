/*
 * Obstacle that CPU pathing tests points and lines against; it yields replacement corners for a
 * line crossing it.
 */
using UnityEngine;
using System.Collections.Generic;

public interface ICpuObstacle
{
    int Id { get; }
    void Renew();
    bool IsTargetPointExistInObstacle(Vector3 point);
    bool IsLinePassingThroughObstacle(Vector3 startPoint, Vector3 endPoint);
    List<Vector3> CalcCornersForReplace(Vector3 startPoint, Vector3 endPoint);
}
