/*
 * Computes warp targets for two skill effects and stores them as a pending flag, position and
 * rotation. ActiveSubSkillReturnBase picks the respawn transform nearest the current position and
 * copies its pose through SetPositionAndRotation. ActiveSubSkillStepIn sphere-casts forward and
 * places the target just short of the closest obstacle, or at the full step distance when nothing
 * is hit. Callers read IsWarp, WarpPosition and WarpRotation, then call Warped to clear the flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattlePlayerUnitWarpBySkill : IBattlePlayerUnitWarp
{
    public bool IsWarp { get; private set; }

    /// <summary>
    /// ワープ位置を保持する変数
    /// </summary>
    public UnityEngine.Vector3 WarpPosition { get; private set; }

    /// <summary>
    /// ワープ時の回転値を保持する変数
    /// </summary>
    public UnityEngine.Quaternion WarpRotation { get; private set; }

    public void SetPositionAndRotation(UnityEngine.Transform warpTransform)
    {
        this.IsWarp = true;
        this.WarpPosition = warpTransform.position;
        this.WarpRotation = warpTransform.rotation;
    }

    public void Warped() { this.IsWarp = false; }

    public void ActiveSubSkillReturnBase(Vector3 currentPosition, List<Transform> chasersRespawnPositionList)
    {
        float nearestDir = float.MaxValue;
        // Stays null when the list is empty, and then no warp is set.
        int? nearestIndex = default;

        for (int i = 0; i < chasersRespawnPositionList.Count; i++)
        {
            // Squared distance keeps the ordering without a square root.
            var nextDir = Vector3.SqrMagnitude(chasersRespawnPositionList[i].position - currentPosition);

            // The strict comparison keeps the earlier index on ties.
            if (nearestDir > nextDir)
            {
                nearestDir = nextDir;
                nearestIndex = i;
            }
        }

        if (nearestIndex.HasValue)
        {
            this.SetPositionAndRotation(chasersRespawnPositionList[nearestIndex.Value]);
        }
    }

    public void ActiveSubSkillStepIn(Vector3 currentPosition,Vector3 currentDirection, Vector3 forward, float distance = 2f)
    {
        const float radius = 0.1f;
        const float offset = -0.1f;

        var minDistance = float.MaxValue;

        // The cast starts 0.3 units above the feet so it does not start at ground level.
        var checkPos = currentPosition + Vector3.up * 0.3f;
        this.IsWarp = true;
        // Unlike ActiveSubSkillReturnBase, the flag and rotation are set before the cast.
        // currentDirection is read as Euler angles in degrees, not as a facing vector.
        this.WarpRotation = Quaternion.Euler(currentDirection);

        // The mask 1 << 9 limits hits to layer 9 only.
        var obstacleArray = Physics.SphereCastAll(checkPos, radius, forward, distance, 1 << 9);

        if (obstacleArray != null && obstacleArray.Length > 0)
        {
            foreach (var obstacle in obstacleArray)
            {
                if (obstacle.collider != null && minDistance > obstacle.distance)
                {
                    minDistance = obstacle.distance;
                }
            }

            // The closest hit is pulled back by 0.1; a hit at 1.5 puts the target at 1.4.
            minDistance += offset;
        }
        else
        {
            minDistance = distance;
        }

        // Uses currentPosition, not the raised checkPos, so the target keeps the original height.
        this.WarpPosition = currentPosition + forward * minDistance;

    }
}
