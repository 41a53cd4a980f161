using UnityEngine;

/// <summary>
/// Hurt box of a player model (Player/DamagePoint.prefab, tagged "DamagePoint"). A weapon that
/// touches it finds the owning unit here; ObstacleDisable lets the hit pass through obstacles
/// (while sliding).
/// </summary>
public class PlayerCharaDamagePoint : MonoBehaviour
{
    public IBattlePlayerUnit Owner { get; private set; }

    public bool ObstacleDisable { get; private set; }

    public void Init(IBattlePlayerUnit owner)
    {
        Owner = owner;
    }

    public void SetObstacleDisable(bool disable)
    {
        ObstacleDisable = disable;
    }
}
