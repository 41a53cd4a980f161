/// <summary>
/// Standing second combo step: velocity held at zero, chaining back to step one.
/// </summary>
public class PlayerCharaStateStandAttack2 : PlayerCharaStateAttackBase
{
    protected override int attackComboIdx { get; set; } = 2;
    protected override bool stand { get; set; } = true;
}
