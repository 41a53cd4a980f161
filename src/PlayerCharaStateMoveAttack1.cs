/// <summary>
/// 移動攻撃1
/// </summary>
public class PlayerCharaStateMoveAttack1 : PlayerCharaStateAttackBase
{
    /// <summary>
    /// Step 1 of the moving combo: starts from the recorded velocity and steers with the stick.
    /// </summary>
    protected override int attackComboIdx { get; set; } = 1;
    protected override bool stand { get; set; } = false;

    /// <summary>
    /// ステート開始
    /// </summary>
    /// <param name="animator"></param>
    public override void OnEnter(UnityEngine.Animator animator)
    {
        base.OnEnter(animator);

        // Added after the base setup of velocity, voice and sound.
        this.Effect.SlidingEffect();
    }
}
