/*
 * Relays visual-effect requests for a player unit to a serialized ChaseGame.PlayerCharaEffects
 * instance and implements IChasePlayerEffect, so callers go through the interface instead of that
 * component. Most methods play or stop one fixed EffectType. Some pair Start and Stop calls on the
 * same type, some call dedicated skill methods, and some drive animation phases. Two paths start
 * coroutines on this MonoBehaviour to turn an effect or arrow off after a delay. Those delayed
 * stops therefore run only if this GameObject stays active until the wait ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// プレイヤー用エフェクトクラス
/// BattlePlayerUnit にアタッチされる
/// </summary>
public class BattlePlayerUnitEffect : MonoBehaviour, IChasePlayerEffect
{
	/// <summary>
	/// Assigned in the Inspector; every method below uses it with no null check.
	/// </summary>
	[SerializeField]
	private ChaseGame.PlayerCharaEffects FPlayerCharaEffects;

    void Awake ()
	{
	}

	public void JumpEffect(){
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.JUMP);
	}

	public void SlidingEffect(){
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SLIDE);
	}

	public void StartDashEffect(){
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.DASH);
	}

	public void StopDashEffect(){
		FPlayerCharaEffects.StopEffect(ChaseGame.PlayerCharaEffects.EffectType.DASH);
	}

	public void DownEffect(){
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.DOWN);
	}

	public void GetSpeedShoesEffect(float rate){
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.GET_SPPED_SHOES);
	}

	public void LoseSpeedShoesEffect(float rate){
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.LOSE_SPEED_SHOES);
	}

	/// <summary>
	/// Unlike the get and lose variants above, this one forwards rate unchanged to SpeedUpEffect.
	/// </summary>
	public void SpeedShoesEffect(float rate){
		FPlayerCharaEffects.SpeedUpEffect(rate);
	}

	/// <summary>
	/// Pairs with StopStunEffect. Nothing here tracks whether the effect is already playing, so the
	/// caller owns the start/stop order; the other Start/Stop pairs in this class work the same
	/// way.
	/// </summary>
	public void StartStunEffect(){
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.STUN);
	}

	public void StopStunEffect(){
		FPlayerCharaEffects.StopEffect(ChaseGame.PlayerCharaEffects.EffectType.STUN);
	}

	public void StartOniEffect(){
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.ONI);
	}

	public void StopOniEffect(){
		FPlayerCharaEffects.StopEffect(ChaseGame.PlayerCharaEffects.EffectType.ONI);
	}

	public void StartBuffEffect(){
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.BUFF);
	}

	public void StopBuffEffect(){
		FPlayerCharaEffects.StopEffect(ChaseGame.PlayerCharaEffects.EffectType.BUFF);
	}

    /// <summary>
    /// Has no matching stop here; only the receiver side, SADAKO_RECEIVER, is started and stopped
    /// by the pair below.
    /// </summary>
    public void Skill005SenderEffect()
    {
    	FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SADAKO_SENDER);
    }

    public void StartCursedSadakoEffect()
    {
    	FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SADAKO_RECEIVER);
    }

    public void StopCursedSadakoEffect()
    {
    	FPlayerCharaEffects.StopEffect(ChaseGame.PlayerCharaEffects.EffectType.SADAKO_RECEIVER);
    }

    /// <summary>
    /// Plays the same ONISEARCH type as SkillSearchEffect.
    /// </summary>
    public void StartOniSearchEffect()
    {
    	FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.ONISEARCH);
    }

    public void HiJumpEffect(){
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.HIJUMP);
	}

    public void StartKillerSlidingEffect(){
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.KillerSliding);
	}

    /// <summary>
    /// Passes power straight through; no clamping or range check happens at this level.
    /// </summary>
    public void SetKeyPower(float power)
    {
    	FPlayerCharaEffects.SetKeyPower(power);
    }

    /// <summary>
    /// Starts two sender types, but only SENDER2 is stopped automatically, by CoSkill003.
    /// SKILL003_SENDER is left to whatever PlayerCharaEffects does with it.
    /// </summary>
    public void Skill003SenderEffect()
    {
        FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL003_SENDER);
        FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL003_SENDER2);

        StartCoroutine(CoSkill003());
    }

    IEnumerator CoSkill003()
    {
    	// WaitForSeconds uses scaled time, so with Time.timeScale at 0.5 this wait lasts 6 real
    	// seconds.
    	yield return new WaitForSeconds(3f);
        FPlayerCharaEffects.StopEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL003_SENDER2);
    }

    /// <summary>
    /// Both receiver types start with no timed stop, unlike the sender side.
    /// </summary>
    public void Skill003ReceiverEffect()
    {
        FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL003_RECEIVER);
        FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL003_RECEIVER2);
    }

    /// <summary>
    /// Start002Effect, Turn002Effect and Stop002Effect map one-to-one to Skill002Start,
    /// Skill002Turn and Skill002End. Any ordering between them is not enforced in this class.
    /// </summary>
    public void Start002Effect(){
		FPlayerCharaEffects.Skill002Start();
    }

    public void Turn002Effect(){
		FPlayerCharaEffects.Skill002Turn();
    }

    public void Stop002Effect(){
		FPlayerCharaEffects.Skill002End();
    }
    
    /// <summary>
    /// Activate and start play the whole animation (All). The loop effect is split:
    /// Start008LoopEffect plays the Start phase of SKILL008_EFFECT and Stop008LoopEffect plays its
    /// Finish phase.
    /// </summary>
    public void Start008ActivateEffect()
    {
        FPlayerCharaEffects.PlaySkillObjAnimation(ChaseGame.PlayerCharaEffects.EffectType.SKILL008_ACTIVATE, ChaseGame.PlayerCharaEffects.EffectAnimationType.All);
    }

    public void Start008StartEffect()
    {
        FPlayerCharaEffects.PlaySkillObjAnimation(ChaseGame.PlayerCharaEffects.EffectType.SKILL008_START, ChaseGame.PlayerCharaEffects.EffectAnimationType.All);
    }

    public void Start008LoopEffect()
    {
        FPlayerCharaEffects.PlaySkillObjAnimation(ChaseGame.PlayerCharaEffects.EffectType.SKILL008_EFFECT, ChaseGame.PlayerCharaEffects.EffectAnimationType.Start);
    }

    public void Stop008LoopEffect()
    {
        FPlayerCharaEffects.PlaySkillObjAnimation(ChaseGame.PlayerCharaEffects.EffectType.SKILL008_EFFECT, ChaseGame.PlayerCharaEffects.EffectAnimationType.Finish);
    }

    public void Start009ActivateEffect()
    {
        FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL009_ACTIVATE);
    }

    public void StartSkill010ReadyEffect()
    {
        FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL010_READY);
    }

    public void StopSkill010ReadyEffect()
    {
        FPlayerCharaEffects.StopEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL010_READY);
    }

    public void Start011ActivateEffect()
    {
        FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL011_ACTIVATE);
    }

    public void Start011HitEffect()
    {
        FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL011_HIT);
    }

    public void Start012ActivateEffect()
    {
        FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL012_ACTIVATE);
    }

    /// <summary>
    /// Uses the dedicated Skill012Start call rather than an EffectType.
    /// </summary>
    public void Start012HitEffect()
    {
        FPlayerCharaEffects.Skill012Start();
    }

    /// <summary>
    /// 矢印を指定秒数表示する
    /// </summary>
    /// <param name="target">対象オブジェクト</param>
    /// <param name="type">表示タイプ</param>
    /// <param name="sec">表示秒数</param>
    public void ShowArrow(Transform target, ChaseGame.PlayerCharaEffects.ArrowDisplayType type, float sec)
	{
		// Shows the arrow immediately, then hands the timed shutdown to a coroutine.
		FPlayerCharaEffects.ShowArrow(target, type);
		// Each call starts its own independent timer. If ShowArrow runs with sec 5 at t=0 and
		// again with sec 5 at t=3, the first timer disables the arrow at t=5, not t=8.
		StartCoroutine(CoArrowShowWait(sec));
	}

	IEnumerator CoArrowShowWait(float sec){
		yield return new WaitForSeconds(sec);
		// Disables the arrow regardless of which call showed it last.
		FPlayerCharaEffects.DisableArrow();
	}

	/// <summary>
	/// 矢印を表示する
	/// </summary>
	/// <param name="target">対象オブジェクト</param>
	/// <param name="type">表示タイプ</param>
    public void ShowArrow(Transform target, ChaseGame.PlayerCharaEffects.ArrowDisplayType type)
	{
		// Starts no timer: the arrow stays until DisableArrow runs or a pending timed coroutine
		// fires.
		FPlayerCharaEffects.ShowArrow(target, type);
	}

	/// <summary>
	/// 矢印表示の非表示設定
	/// trueで強制非表示、falseで表示状態に戻す
	/// </summary>
	/// <param name="isHide">非表示にするかどうか</param>
	public void HideArrow(bool isHide)
	{
		FPlayerCharaEffects.HideArrow(isHide);
	}

	/// <summary>
	/// The same call the timed coroutine makes to end an arrow, as opposed to the toggle that
	/// HideArrow sets.
	/// </summary>
	public void DisableArrow()
	{
		FPlayerCharaEffects.DisableArrow();
	}

    /// <summary>
    /// 鬼を探す
    /// </summary>
    public void SkillSearchEffect()
	{
		// Plays the same ONISEARCH type as StartOniSearchEffect.
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.ONISEARCH);
	}

    /// <summary>
	/// アイテム　魔法の飲み物
	/// </summary>
	public void ItemDashDrink()
    {
        FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.ITEM_USE_DASH_DRINK);
    }

	/// <summary>
	/// アイテム　扉を開けるツールを使用した時のエフェクト再生
	/// </summary>
	public void ItemKey()
	{
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.ITEM_USE_KEY);
	}

	/// <summary>
	/// アイテム 魔法の棒を使った時のエフェクト再生
	/// </summary>
	public void ItemMagicalStick()
	{
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.ITEM_USE_MAGICAL_STICK);
	}

	public void ItemPoisonBottle()
	{
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.ITEM_USE_POISON_BOTTLE);
	}

	/// <summary>
	///  キャラ能力のエフェクト再生
	/// </summary>
	public void AbilitySpeedUp()
	{
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.ABILITY_SPEED_UP);
	}

	/// <summary>
	///  六文銭を置いて待機状態の再生
	/// </summary>
	public void Start006WaitEffect()
	{
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL006_WAIT);
	}

	/// <summary>
	///  六文銭を置いて待機状態の再生停止
	/// </summary>
	public void Stop006WaitEffect()
	{
		FPlayerCharaEffects.StopEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL006_WAIT);
	}

	/// <summary>
	///  六文銭の発動エフェクト再生
	/// </summary>
	public void Start006FireEffect()
	{
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL006_FIRE);
	}

	/// <summary>
	///  スキル013　パッサーの攻撃
	/// </summary>
	public void Start013FireEffect()
	{
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL013_SWING);
	}

	/// <summary>
	///  スキル014　ステルスバフ
	/// </summary>
	public void StartStealthBuffEffect()
	{
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.STEALTH_BUFF);
	}

	public void StopStealthBuffEffect()
	{
		FPlayerCharaEffects.StopEffect(ChaseGame.PlayerCharaEffects.EffectType.STEALTH_BUFF);
	}

	/// <summary>
	///  スキル014　チームバフ
	/// </summary>
	public void StartTeamBuffEffect()
	{
		// Uses the KeepEnableEffectType emission API instead of PlayEffect, so the stop goes
		// through StopEmissionEffect rather than StopEffect.
		FPlayerCharaEffects.PlayEmissionEffect(ChaseGame.PlayerCharaEffects.KeepEnableEffectType.TEAM_BUFF);
	}

	public void StopTeamBuffEffect()
	{
		FPlayerCharaEffects.StopEmissionEffect(ChaseGame.PlayerCharaEffects.KeepEnableEffectType.TEAM_BUFF);
	}

	/// <summary>
	///  スキル015　瞬間移動
	/// </summary>
	public void StartTeleportEffect()
	{
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL_TELEPORT);
	}

	public void StopTeleportEffect()
	{
		FPlayerCharaEffects.StopEffect(ChaseGame.PlayerCharaEffects.EffectType.SKILL_TELEPORT);
	}

	/// <summary>
	///  クルルの能力　起動中の待機状態を開始
	/// </summary>
	public void StartKururuAbilityEffect()
	{
		// Same Start/Finish phase pattern as the Skill008 loop, applied to ABILITY_KURURU.
		FPlayerCharaEffects.PlaySkillObjAnimation(ChaseGame.PlayerCharaEffects.EffectType.ABILITY_KURURU, ChaseGame.PlayerCharaEffects.EffectAnimationType.Start);
	}

	/// <summary>
	///  クルルの能力　起動中の待機状態を終了
	/// </summary>
	public void StopKururuAbilityEffect()
	{
		FPlayerCharaEffects.PlaySkillObjAnimation(ChaseGame.PlayerCharaEffects.EffectType.ABILITY_KURURU, ChaseGame.PlayerCharaEffects.EffectAnimationType.Finish);
	}

	/// <summary>
	///  チアモの能力　起動中の待機状態を開始
	/// </summary>
	public void StartChiamoAbilityEffect()
	{
		// Two types start together and are stopped together by StopChiamoAbilityEffect.
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.ABILITY_CHIAMO_00);
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.ABILITY_CHIAMO_01);
	}

	/// <summary>
	///  チアモの能力　起動中の待機状態を終了
	/// </summary>
	public void StopChiamoAbilityEffect()
	{
		FPlayerCharaEffects.StopEffect(ChaseGame.PlayerCharaEffects.EffectType.ABILITY_CHIAMO_00);
		FPlayerCharaEffects.StopEffect(ChaseGame.PlayerCharaEffects.EffectType.ABILITY_CHIAMO_01);
	}

	/// <summary>
	/// ミロクの能力　起動中の待機状態を開始
	/// </summary>
	public void StartMirokuAbilityEffect()
	{
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.ABILITY_MIROKU);
	}

	/// <summary>
	/// ミロクの能力　起動中の待機状態を終了
	/// </summary>
	public void StopMirokuAbilityEffect()
	{
		FPlayerCharaEffects.StopEffect(ChaseGame.PlayerCharaEffects.EffectType.ABILITY_MIROKU);
	}

	/// <summary>
	/// Has no stop counterpart in this class.
	/// </summary>
	public void StartMoaiRingHitEffect()
	{
		FPlayerCharaEffects.PlayEffect(ChaseGame.PlayerCharaEffects.EffectType.MOAI_RING_HIT);
	}

}
