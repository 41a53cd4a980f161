/// <summary>
/// Moving second combo step: starts from the recorded velocity, steers with the stick, adds the
/// sliding effect, and chains back to step one.
/// </summary>
public class PlayerCharaStateMoveAttack2 : PlayerCharaStateAttackBase
{
    protected override int attackComboIdx { get; set; } = 2;
    protected override bool stand { get; set; } = false;
    /// <summary>
    /// ステート開始
    /// </summary>
    /// <param name="animator"></param>
    public override void OnEnter(UnityEngine.Animator animator)
    {
        base.OnEnter(animator);

        this.Effect.SlidingEffect();
    }
}
