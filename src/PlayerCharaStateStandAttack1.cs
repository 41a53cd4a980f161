/// <summary>
/// Standing first combo step: velocity held at zero, chaining to step two.
/// </summary>
public class PlayerCharaStateStandAttack1 : PlayerCharaStateAttackBase
{
    protected override int attackComboIdx { get; set; } = 1;
    protected override bool stand { get; set; } = true;
}
