/*
 * Stands in for a player's effect handler with every IChasePlayerEffect member left empty. No
 * jump, dash, stun, skill, item, arrow or buff effect is shown and no state is kept. Callers that
 * hold this object instead of a real effect handler can still make the same calls, and nothing
 * happens. Start and Stop pairs need no matching order here, because neither side records
 * anything.
 */
using static ChaseGame.PlayerCharaEffects;
using UnityEngine;

public class ChasePlayerEffectNop : IChasePlayerEffect
{
    public void JumpEffect() { }
    public void SlidingEffect() { }
    public void StartDashEffect() { }
    public void StopDashEffect() { }
    public void DownEffect() { }
    /// <summary>
    /// The rate values are accepted and ignored, so any number, including zero or a negative one,
    /// has the same result.
    /// </summary>
    public void GetSpeedShoesEffect(float rate) { }
    public void LoseSpeedShoesEffect(float rate) { }
    public void SpeedShoesEffect(float rate) { }
    
    public void StartStunEffect() { }
    public void StopStunEffect() { }

    public void StartOniEffect() { }
    public void StopOniEffect() { }

    public void StartBuffEffect() { }
    public void StopBuffEffect() { }

    public void Skill005SenderEffect() { }

    public void StartCursedSadakoEffect() { }
    public void StopCursedSadakoEffect() { }

    public void HiJumpEffect() { }
    /// <summary>
    /// The power is not stored, so nothing read later reflects it.
    /// </summary>
    public void SetKeyPower(float power) { }

    public void Skill003SenderEffect() { }
    public void Skill003ReceiverEffect() { }
    public void Start002Effect() { }
    public void Turn002Effect() { }
    public void Stop002Effect() { }
    
    /// <summary>
    /// Both overloads and HideArrow ignore their target and type, and a null target causes no error
    /// because it is never touched.
    /// </summary>
    public void ShowArrow(Transform target, ArrowDisplayType type, float sec) { }
    public void ShowArrow(Transform target, ArrowDisplayType type) { }
    public void HideArrow(bool isHide) { }
    public void DisableArrow() { }

    public void SkillSearchEffect() { }

    public void ItemDashDrink() { }
    public void ItemKey() { }
    public void ItemMagicalStick() { }
	public void AbilitySpeedUp() { }

    public void Start006WaitEffect() { }
    public void Stop006WaitEffect() { }
    public void Start006FireEffect() { }

    public void Start009ActivateEffect() { }

    public void Start012ActivateEffect() { }

	public void StartStealthBuffEffect() {}
	public void StopStealthBuffEffect() {}

	public void StartTeamBuffEffect() { }
	public void StopTeamBuffEffect() { }

	public void StartTeleportEffect() { }
	public void StopTeleportEffect() { }

	public void StartChiamoAbilityEffect() { }
	public void StopChiamoAbilityEffect() { }

	public void StartSkill010ReadyEffect(){}
	public void StopSkill010ReadyEffect () {}

    public void Start011ActivateEffect()
    { }
    
	public void Start011HitEffect(){}

	public void Start012HitEffect(){}

    public void ItemPoisonBottle()
    { }

	public void StartMoaiRingHitEffect(){}

	public void StartKillerSlidingEffect(){}

	public void Start008ActivateEffect(){}

	public void Start008StartEffect(){}

	public void Start008LoopEffect(){}

	public void Stop008LoopEffect(){}

	public void StartKururuAbilityEffect(){}

	public void StopKururuAbilityEffect(){}

	public void Start013FireEffect(){}

	public void StartMirokuAbilityEffect(){}

	public void StopMirokuAbilityEffect(){}
}
