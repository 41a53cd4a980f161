/*
 * Decides, on each CPU update, whether a computer-controlled player holds or releases its skill
 * button, and where it turns while holding. renewUseSkillState first releases when the unit is
 * locked, cannot use its skill, is jumping or is sliding. It then picks a per-skill predicate by
 * skill ID, whose thresholds depend on ThinkLevel 1 to 9; level 1 returns false in every level
 * table. Some predicates must stay true for 0.3 seconds before a press. The KurehaIssen and
 * JoukaSlash skills also run a press-then-check-end cycle that shares pressStartTime and sets
 * ControlType, which TurningPos reads to choose a facing point. Handlers subscribed in
 * RegisterEvent maintain isKillNow, which two of the predicates read.
 */
using System.Collections.Generic;
using UnityEngine;
using static ChaseGame.GameConstants;

public class CpuThinkUseSkillTimingNormal : ACpuThinkUseSkillTiming
{
	/// <summary>
	/// Below this ThinkLevel, isChangeCurrentSkill never asks to switch skills.
	/// </summary>
	private const int CHANGE_SELECT_SKILL_THRESHOLD_LEVEL = 6;
	/// <summary>
	/// Time at which the current delayed predicate first came back true. renewUseSkillState presses
	/// only once 0.3 seconds have passed since then, and clears this to null whenever the predicate
	/// fails.
	/// </summary>
	private float? startCastingSkillTime;

	/// <summary>
	/// Angle in degrees, as returned by Vector3.Angle, under which isCheckEndKurehaSkill treats
	/// this unit's forward as lined up with the target.
	/// </summary>
	private const float EqarlAngleThreshold = 4;
	/// <summary>
	/// 押し始めの時間を入れる。
	/// </summary>
	private float? pressStartTime;

	/// <summary>
	/// 離す判定を始めた時間を入れる。
	/// </summary>
	private float? waitReleaseTime;

	/// <summary>
	/// OnDown sets this when this unit is the killer; OnResetDown and OnChangePhase clear it. At
	/// ThinkLevel 7 and up it lets the TsubakiInvide and ReturnBase predicates fire when the target
	/// is null or down.
	/// </summary>
	private bool isKillNow = false;

	/// <summary>
	/// Degrees from straight ahead within which TurningPosByKurehaIssen concludes Direction.None
	/// and faces forward.
	/// </summary>
	private const float angleThreshold = 4f;
	/// <summary>
	/// クレハ専用の処理。
	/// 向くべき方向を一度決めたあとしばらくはリフレッシュの必要を制御するための変数
	/// </summary>
	private float refreshPenaltyRemainTime = 0f;
	/// <summary>
	/// refreshPenaltyRemainTime is refilled to this value each time the concluded side matches the
	/// kept one. A different side must therefore persist for about this many seconds of
	/// Time.deltaTime before it takes over.
	/// </summary>
	private const float refreshPenaltyTime = 0.25f;
	///<summary> クレハ剣戟で使用。 プレイヤーから敵への相対ベクトルの角度で判断している </summary> 
	private enum Direction {
		None, 		// 同じくらい or そもそも誰もいない
		Left, 	// 自分の左の方が近い
		Right,	// 自分の右の方が近い
	}
	/// <summary>
	/// Side currently kept by TurningPosByKurehaIssen; it changes only after the penalty countdown
	/// runs out.
	/// </summary>
	private Direction direction = Direction.None;

	/// <summary>
	/// These three subscriptions feed isKillNow; UnregisterEvent removes the same handlers, so the
	/// two lists have to stay matched.
	/// </summary>
	protected override void RegisterEvent()
	{
		this.gameMainDataStores.BattleTeamStore.OnDown += this.OnDown;
		this.gameMainDataStores.BattleTeamStore.OnResetDown += this.OnResetDown;
		this.gameMainDataStores.PhaseStore.OnChange += this.OnChangePhase;
	}

	protected override void UnregisterEvent()
	{
		this.gameMainDataStores.BattleTeamStore.OnDown -= this.OnDown;
		this.gameMainDataStores.BattleTeamStore.OnResetDown -= this.OnResetDown;
		this.gameMainDataStores.PhaseStore.OnChange -= this.OnChangePhase;
	}
	/// <summary>
	/// スキルボタン更新
	/// </summary>
	/// <param name="target">ターゲットのプレイヤーユニット</param>
	/// <param name="enemyInSightList">プレイヤーから見える敵のプレイヤーユニットリスト</param>
	/// <param name="cpuActiveTime">CPU更新時間</param>
	public override void renewUseSkillState(IBattlePlayerUnit target, List<IBattlePlayerUnit> enemyInSightList, float cpuActiveTime)
	{
		// While the skill is charging, or the unit is in the UNIQUESKILL002 animation, the lock
		// and CanUse checks are skipped. This lets the ChinonAilesMaudites in-animation check keep
		// the button held after the skill starts.
		if (!this.IsChargingSkillMotion() && !this.inChinonSkill()) {
			if (this.IsLock) {
				// For the first second after startLockUseSkillTime the button is forced to
				// Release; after that, IsLock is cleared and the normal checks run.
				if ((cpuActiveTime - this.startLockUseSkillTime) < 1f) {
					this.State = CpuSkillButtonState.Release;
					this.inSkillMotion = false;
					return;
				}
				this.IsLock = false;
			}
			if (!this.playerUnit.PlayerSkill.CanUse()) {
				this.State = CpuSkillButtonState.Release;
				this.inSkillMotion = false;
				return;
			}
		}
		int animationState = this.playerUnit.Player.StateBehaviour.Output.animationState;
		// This runs before the per-skill switch, so jumping or sliding releases the button even in
		// the middle of a held skill.
		if ((animationState == PlayerCharaStateKey.STATE_HASH_JUMP) || (animationState == PlayerCharaStateKey.STATE_HASH_SLIDING)) {
			this.State = CpuSkillButtonState.Release;
			this.inSkillMotion = false;
			return;
		}
		// Only the cases that break out of the switch set flag. Every other listed case writes
		// State itself and returns, and an unlisted skill ID leaves flag false, so it ends up
		// released.
		bool flag = false;
		switch (this.playerUnit.PlayerSkill.CurrentSkill.skillID) {
			case (int)SkillType.KagikoRashoGan:
				flag = this.isTryUsingKagikoSkill(target);
				break;
			case (int)SkillType.ChinonAilesMaudites:
				flag = this.isTryUsingChinonSkill(target);
				break;
			case (int)SkillType.TsubakiInvide:
				flag = this.isTryUsingTsubakiKaiSkill(target);
				break;

			case (int)SkillType.KurehaIssen:
				// Two-phase hold. While released, the start predicate decides, and a true result
				// still passes through the 0.3 second delay below. Once pressed,
				// isCheckEndKurehaSkill decides on each update whether to release.
				if (this.State == CpuSkillButtonState.Release) {
					flag = this.isTryUsingKurehaSkill(target);
					this.inSkillMotion = flag;
				} else {
					if (this.State == CpuSkillButtonState.Press) {
						this.State = this.isCheckEndKurehaSkill(target, cpuActiveTime) ? CpuSkillButtonState.Release : CpuSkillButtonState.Press;
						this.inSkillMotion = this.State == CpuSkillButtonState.Press;
					}
					return;
				}
				break;

			case (int)SkillType.JoukaSlash:
				if (this.State == CpuSkillButtonState.Release) {
					flag = this.isTryUsingJoukaSkill(target);
					this.inSkillMotion = flag;
				} else {
					if (this.State == CpuSkillButtonState.Press) {
						this.State = this.isCheckEndJoukaSkill(target, cpuActiveTime) ? CpuSkillButtonState.Release : CpuSkillButtonState.Press;
						this.inSkillMotion = this.State == CpuSkillButtonState.Press;
					}
					return;
				}
				break;

			case (int)SkillType.Chokurei:
				// From here down, each case presses on the same update its predicate turns true,
				// with no delay, and releases as soon as it turns false.
				this.State = this.isTryUsingMiyomiSkill(target) ? CpuSkillButtonState.Press : CpuSkillButtonState.Release;
				return;
			case (int)SkillType.PineBomb:
				this.State = this.isTryUsingPineSkill(target) ? CpuSkillButtonState.Press : CpuSkillButtonState.Release;
				return;
			case (int)SkillType.Enki:
				this.State = this.isTryUsingSadakoSkill(target) ? CpuSkillButtonState.Press : CpuSkillButtonState.Release;
				return;
			case (int)SkillType.EquipGhosts:
				this.State = this.isTryUsingBotanSkill(target) ? CpuSkillButtonState.Press : CpuSkillButtonState.Release;
				return;
			case (int)SkillType.ChiamoHeavenWings:
				this.State = this.isTryUsingChiamoSKill(target) ? CpuSkillButtonState.Press : CpuSkillButtonState.Release;
				return;
			case (int)SkillType.MarariyaWakuwakuAlchemy:
				this.State = this.isTryUsingMalariyaSkill(target) ? CpuSkillButtonState.Press : CpuSkillButtonState.Release;
				return;
			case (int)SkillType.KururuAmoreOverdose:
				this.State = this.isTryUsingKururuSkill(target) ? CpuSkillButtonState.Press : CpuSkillButtonState.Release;
				return;
			case (int)SkillType.HiJump:
				this.State = this.isTryUsingHighJump(target) ? CpuSkillButtonState.Press : CpuSkillButtonState.Release;
				return;
			case (int)SkillType.OniSearch:
				this.State = this.isTryUsingOniSearch(target, enemyInSightList) ? CpuSkillButtonState.Press : CpuSkillButtonState.Release;
				return;
			case (int)SkillType.SpeedUp:
				this.State = this.isTryUsingSpeedUp(target) ? CpuSkillButtonState.Press : CpuSkillButtonState.Release;
				return;
			case (int)SkillType.Camouflage:
				this.State = this.isTryUsingCamouflage(target) ? CpuSkillButtonState.Press : CpuSkillButtonState.Release;
				return;
			case (int)SkillType.ReturnBase:
				this.State = this.isTryUsingReturnBase(target) ? CpuSkillButtonState.Press : CpuSkillButtonState.Release;
				return;
			case (int)SkillType.ChargeMainSkillGauge:
				this.State = this.isTryUsingChargeMainSkillGauge(target) ? CpuSkillButtonState.Press : CpuSkillButtonState.Release;
				return;
		}
		// Worked example: flag is first true at cpuActiveTime 10.0, so 10.0 is stored. At 10.2 the
		// gap of 0.2 is under 0.3 and State stays Release; at 10.3 it becomes Press. A single
		// false update in between clears the stored time and restarts the wait.
		if (flag) {
			if (!this.startCastingSkillTime.HasValue) {
				this.startCastingSkillTime = cpuActiveTime;
			}
			this.State = ((cpuActiveTime - this.startCastingSkillTime) >= 0.3f) ? CpuSkillButtonState.Press : CpuSkillButtonState.Release;
		} else {
			this.startCastingSkillTime = null;
			this.State = CpuSkillButtonState.Release;
		}
	}
	/// <summary>
	/// Levels 2 and 3 fire only with no wall in sight, levels 4 to 6 ignore walls, and levels 7 to
	/// 9 require IsWallInSight. The InRange upper bound narrows and a lower bound appears as the
	/// level rises. Levels outside 1 to 9 return false.
	/// </summary>
	private bool isTryUsingKagikoSkill(IBattlePlayerUnit target)
	{
		if (target == null) {
			return false;
		}
		switch (this.ThinkLevel) {
			case 1: return false;
			case 2: return this.InRange(target, 0f, 11f) && !this.IsWallInSight(target);
			case 3: return this.InRange(target, 0f, 8f) && !this.IsWallInSight(target);
			case 4: return this.InRange(target, 0f, 8f);
			case 5: return this.InRange(target, 0f, 7f);
			case 6: return this.InRange(target, 1f, 7f);
			case 7: return this.InRange(target, 2f, 7f) && this.IsWallInSight(target);
			case 8: return this.InRange(target, 2f, 6f) && this.IsWallInSight(target);
			case 9: return this.InRange(target, 2f, 6f) && this.IsWallInSight(target);
		}
		return false;
	}

	private bool isTryUsingChinonSkill(IBattlePlayerUnit target) {
		if (target == null) {
			return false;
		}
		// vector is this unit's own velocity and vector2 points from this unit to the target. Both
		// feed the InRangeAngler check used while the skill animation is already playing.
		Vector3 vector = this.playerUnit.Rigidbody.velocity;
		Vector3 vector2 = target.Rigidbody.position - this.playerUnit.Rigidbody.position;

		switch (ThinkLevel) {
		case 1:
			return false;
		case 2:
			return InRange(target, 0f, 7f) && !inChinonSkill();
		case 3:
			return InRange(target, 0f, 9f) && !inChinonSkill() && !IsWallInSight(target);
		case 4:
			return	InRange(target, 2f, 11f) && !inChinonSkill() && !IsWallInSight(target) && !IsEnemyTeamKeyPowerMax();
		case 5:
			// && binds tighter than ||, so levels 5 to 9 read as (start conditions) || (already in
			// the skill && InRangeAngler passes). The lower bound passed to InRangeAngler drops
			// from 150 at level 5 to 50 at level 9.
			return	InRange(target, 2f, 11f) && !inChinonSkill() && !IsWallInSight(target) && !IsEnemyTeamKeyPowerMax() || // 突進するだけ
					inChinonSkill() && InRangeAngler(vector, vector2, 150, 180);
		case 6:
			return	InRange(target, 2f, 11f) && !inChinonSkill() && !IsWallInSight(target) && !IsEnemyTeamKeyPowerMax() || // 突進するだけ
					inChinonSkill() && InRangeAngler(vector, vector2, 120, 180);
		case 7:
			return	InRange(target, 2f, 11f) && !inChinonSkill() && !IsWallInSight(target) && !IsEnemyTeamKeyPowerMax() || // 突進するだけ
					inChinonSkill() && InRangeAngler(vector, vector2, 100, 180);
		case 8:
			// Levels 8 and 9 drop the IsEnemyTeamKeyPowerMax exclusion, so they also start the
			// skill while that check is true.
			return	InRange(target, 2f, 11f) && !inChinonSkill() && !IsWallInSight(target) || // ゲージターンでも突進するだけ
					inChinonSkill() && InRangeAngler(vector, vector2, 75, 180);
		case 9:
			return	InRange(target, 2f, 11f) && !inChinonSkill() && !IsWallInSight(target) || // ゲージターンでも突進するだけ
					inChinonSkill() && InRangeAngler(vector, vector2, 50, 180);
		}
		return false;
	}
	private bool isTryUsingMiyomiSkill(IBattlePlayerUnit target)
	{
		if (target == null) {
			return false;
		}

		switch (this.ThinkLevel) {
			case 1:
				return false;
			case 2:
				return	this.InRange(target, 0f, 6f);
			case 3:
				return this.InRange(target, 0f, 10f);
			case 4:
				return true;
			case 5:
				// Level 5 fires on either enemy check alone. Levels 6 to 9 parse as
				// IsEnemyChargingKeyPower() || (IsEnemyTeamKeyPowerMax() &&
				// !IsEnemyNearGoal(10f)), so a full gauge counts only while the goal check is
				// false.
				return	this.IsEnemyChargingKeyPower() ||
						this.IsEnemyTeamKeyPowerMax();
			case 6:
			case 7:
			case 8:
			case 9:
				return	this.IsEnemyChargingKeyPower() ||
						this.IsEnemyTeamKeyPowerMax() && !this.IsEnemyNearGoal(10f);
		}
		return false;
	}
	private bool isTryUsingPineSkill(IBattlePlayerUnit target)
	{
		if (target == null) {
			return false;
		}
		switch (this.ThinkLevel) {
			case 1:
				return false;
			case 2:
				return	this.InRange(target, 0f, 10f);
			case 3:
			case 4:
				return true;
			case 5:
			case 6:
			case 7:
				return	this.IsEnemyChargingKeyPower() ||
						this.IsEnemyTeamKeyPowerMax();
			case 8:
			case 9:
				// Levels 8 and 9 use the opposite goal condition from isTryUsingMiyomiSkill: a
				// full enemy gauge counts only when IsEnemyNearGoal(10f) is true.
				return	this.IsEnemyChargingKeyPower() ||
						(this.IsEnemyTeamKeyPowerMax() && this.IsEnemyNearGoal(10f));
		}
		return false;
	}
	/// <summary>
	/// Same shape as isTryUsingKagikoSkill with different InRange bounds: walls block use at levels
	/// 2 and 3, are ignored at levels 4 to 6, and are required from level 7.
	/// </summary>
	private bool isTryUsingSadakoSkill(IBattlePlayerUnit target)
	{
		if (target == null) {
			return false;
		}
		switch (this.ThinkLevel) {
			case 1:
				return false;
			case 2:
				return this.InRange(target, 0f, 10f) && !this.IsWallInSight(target);
			case 3:
				return this.InRange(target, 0f, 9f) && !this.IsWallInSight(target);
			case 4:
				return this.InRange(target, 0f, 9f);
			case 5:
				return this.InRange(target, 0f, 9f);
			case 6:
				return this.InRange(target, 4f, 9f);
			case 7:
				return this.InRange(target, 4f, 9f) && this.IsWallInSight(target);
			case 8:
				return this.InRange(target, 3f, 8f) && this.IsWallInSight(target);
			case 9:
				return (this.InRange(target, 2f, 7f) && this.IsWallInSight(target)) || target == null;
		}
		return false;
	}
	/// <summary>
	/// A plain InRange table with no wall or gauge checks. The upper bound falls from 12 to 7, and
	/// a lower bound of 1 or 2 appears from level 5.
	/// </summary>
	private bool isTryUsingBotanSkill(IBattlePlayerUnit target)
	{
		if (target == null) {
			return false;
		}
		switch (this.ThinkLevel) {
			case 1:
				return false;
			case 2:
				return this.InRange(target, 0f, 12f);
			case 3:
				return this.InRange(target, 0f, 10f);
			case 4:
				return this.InRange(target, 0f, 8f);
			case 5:
				return this.InRange(target, 1f, 8f);
			case 6:
				return this.InRange(target, 1f, 7f);
			case 7:
				return this.InRange(target, 1f, 7f);
			case 8:
				return this.InRange(target, 2f, 7f);
			case 9:
				return this.InRange(target, 2f, 7f);
		}
		return false;
	}
	/// <summary>
	/// Start predicate for KurehaIssen. When a target exists, it clears pressStartTime and sets
	/// ControlType to None first, so the next isCheckEndKurehaSkill call starts its own timing. A
	/// null target returns before that reset.
	/// </summary>
	private bool isTryUsingKurehaSkill(IBattlePlayerUnit target)
	{
		if (target == null) {
			return false;
		}
		this.pressStartTime = null;
		this.ControlType = StickControlType.None;
		switch (this.ThinkLevel) {
			case 1:
				return false;
			case 2:
				return true;
			case 3:
				return this.InRange(target, 0f, 27f);
			case 4:
				return this.InRange(target, 0f, 7f);
			case 5:
				return this.InRange(target, 2f, 12f);
			case 6:
				return this.InRange(target, 2f, 15f);
			case 7:
				return this.InRange(target, 3f, 20f);
			case 8:
				return this.InRange(target, 4f, 20f);
			case 9:
				return this.InRange(target, 6f, 20f);
		}
		return false;
	}
	/// <summary>
	/// Called on each update while the button is in Press; returning true makes renewUseSkillState
	/// release. The first call stores pressStartTime. It releases at once for a null target, at
	/// level 4 or below, or while the target has the HideNamePlateEffect sight state. Otherwise it
	/// releases once this unit's forward is within EqarlAngleThreshold of the line to the target.
	/// </summary>
	private bool isCheckEndKurehaSkill(IBattlePlayerUnit target, float cpuActiveTime)
	{
		if (!pressStartTime.HasValue) {
			this.pressStartTime = cpuActiveTime;
		}
		bool isSameAngle = true;
		if (target == null)
		{
			isSameAngle = true;
		}
		// レベル4以下は発動し続けるべき
		else if (ThinkLevel <= 4)
		{
			isSameAngle = true;
		}
		// 透明化が続いている間はプレイヤーを追い続けるべき
		else if (situationData.IsTargetPlayerSightState(target.EntryNumber, ICpuSituationData.PlayerSightState.HideNamePlateEffect))
		{
			isSameAngle = true;
		}
		else if (ThinkLevel <= 7 ||
					(	target.Player != null && target.Player.StateBehaviour.Output.animationState == PlayerCharaStateKey.STATE_HASH_KEYPOWERCHARGE &&
						!situationData.IsTargetPlayerSightState(target.EntryNumber, ICpuSituationData.PlayerSightState.HideNamePlateEffect)
					)
				)
		{
			Vector3 forward = this.playerUnit.Rigidbody.transform.forward;
			Vector3 charaToCharaVectores = situationData.GetCharaToCharaVectores(this.playerUnit.EntryNumber, target.EntryNumber);
			isSameAngle = Vector3.Angle(forward, charaToCharaVectores) < EqarlAngleThreshold;
		}
		else
		{
			Vector3 forward = this.playerUnit.Rigidbody.transform.forward;
			Vector3 charaToCharaVectores = situationData.GetCharaToCharaVectores(this.playerUnit.EntryNumber, target.EntryNumber);
			// From level 8, unless the target is in the key power charge animation, the target's
			// forward vector is added to the aim line. The alignment test then aims ahead of where
			// the target is facing.
			charaToCharaVectores += target.Rigidbody.transform.forward; // 先回り
			isSameAngle = Vector3.Angle(forward, charaToCharaVectores) < EqarlAngleThreshold;
		}

		// ControlType tells TurningPos where to face. It is Go (face the target) for the first 0.1
		// seconds or once aligned, and Watch (the sideways point) after that while still
		// unaligned. Example: pressed at 5.0, the value at 5.05 is Go; at 5.2, if unaligned, it is
		// Watch.
		var elapsedTime = cpuActiveTime - this.pressStartTime.Value;
		this.ControlType = elapsedTime > 0.1f && !isSameAngle ? StickControlType.Watch : StickControlType.Go;
		return isSameAngle;
	}

	/// <summary>
	/// Level 2 fires whenever a target exists. Levels 3 to 9 need IsWallInSight, whose second
	/// argument grows from 2 to 5 while the InRange upper bound shrinks from 25 to 10.
	/// </summary>
	private bool isTryUsingChiamoSKill(IBattlePlayerUnit target)
	{
		if (target == null) {
			return false;
		}
		switch (this.ThinkLevel) {
			case 1:
				return false;
			case 2:
				return	true;
			case 3:
				return	this.InRange(target, 0f, 25f) && this.IsWallInSight(target, 2f);
			case 4:
				return	this.InRange(target, 0f, 22f) && this.IsWallInSight(target, 2f);
			case 5:
				return	this.InRange(target, 0f, 18f) && this.IsWallInSight(target, 2f);
			case 6:
				return	this.InRange(target, 0f, 14f) && this.IsWallInSight(target, 2f);
			case 7:
				return	this.InRange(target, 0f, 12f) && this.IsWallInSight(target, 3f);
			case 8:
				return	this.InRange(target, 0f, 11f) && this.IsWallInSight(target, 4f);
			case 9:
				return	this.InRange(target, 0f, 10f) && this.IsWallInSight(target, 5f);
		}
		return false;
	}
	private bool isTryUsingTsubakiKaiSkill(IBattlePlayerUnit target)
	{
		bool result2;
		// With no target, or with a downed target, the level switch is not consulted. The skill is
		// used only at level 7 or above, and only while isKillNow records that this unit downed
		// someone.
		if (target == null || target.TeamMember.IsDown) {
			if (this.ThinkLevel >= 7 && this.isKillNow) {
				result2 = true;
			} else {
				result2 = false;
			}
		} else {
			switch (this.ThinkLevel) {
				case 1: return false;
				case 2:
					result2 = true;
					break;
				case 3:
					result2 = true;
					break;
				case 4:
					result2 = this.InRange(target, 4f, 8f);
					break;
				case 5:
					result2 = this.InRange(target, 4f, 12f);
					break;
				case 6:
					result2 = this.InRange(target, 4f, 16f);
					break;
				case 7:
					// From level 7, a farther band also counts, but only while
					// IsEnemyChargingKeyPower reports the target charging. Levels 8 and 9 also
					// require IsTargetPlayerDoingNormalAction for the close band.
					result2 = this.InRange(target, 4f, 8f) || (this.InRange(target, 8f, 16f) && this.IsEnemyChargingKeyPower(target));
					break;
				case 8:
					result2 = (this.InRange(target, 4f, 8f) && this.IsTargetPlayerDoingNormalAction(target)) || (this.InRange(target, 6f, 16f) && this.IsEnemyChargingKeyPower(target));
					break;
				case 9:
					result2 = (this.InRange(target, 2f, 8f) && this.IsTargetPlayerDoingNormalAction(target)) || (this.InRange(target, 6f, 16f) && this.IsEnemyChargingKeyPower(target));
					break;
				default: result2 = false; break;
			}
		}
		return result2;
	}
	/// <summary>
	/// From level 3, the InRange lower bound stays at 3 while the upper bound grows from 9 to 18.
	/// From level 6, the skill is held back when IsTargetPlayersItem reports PoisonBottle for the
	/// target.
	/// </summary>
	private bool isTryUsingMalariyaSkill(IBattlePlayerUnit target)
	{
		if (target == null) {
			return false;
		}
		switch (this.ThinkLevel) {
			case 1:
				return false;
			case 2:
				return true;
			case 3:
				return this.InRange(target, 3f, 9f);
			case 4:
				return this.InRange(target, 3f, 11f);
			case 5:
				return this.InRange(target, 3f, 12f);
			case 6:
				return	this.InRange(target, 3f, 14f) &&
						!this.IsTargetPlayersItem(target, ItemType.PoisonBottle);
			case 7:
				return	this.InRange(target, 3f, 16f) &&
						!this.IsTargetPlayersItem(target, ItemType.PoisonBottle);
			case 8:
				return	this.InRange(target, 3f, 17f) &&
						!this.IsTargetPlayersItem(target, ItemType.PoisonBottle);
			case 9:
				return	this.InRange(target, 3f, 18f) &&
						!this.IsTargetPlayersItem(target, ItemType.PoisonBottle);
		}
		return false;
	}
	private bool isTryUsingKururuSkill(IBattlePlayerUnit target)
	{
		if (target == null) {
			return false;
		}
		switch (this.ThinkLevel) {
			case 1:
				return false;
			case 2:
				return this.InRange(target, 0f, 10f);
			case 3:
			case 4:
				return true;
			case 5:
			case 6:
				// Levels 5 and up fire only when IsSoulCount(3) holds and the target is outside
				// the 0 to 15 InRange band. Levels 7 and 8 add an IsEnemyNearGoal(8f) exclusion,
				// and level 9 uses IsEnemyNearGoal(12f).
				return this.IsSoulCount(3) && !this.InRange(target, 0f, 15f);
			case 7:
			case 8:
				return this.IsSoulCount(3) && !this.InRange(target, 0f, 15f) && !this.IsEnemyNearGoal(8f);
			case 9:
				return	this.IsSoulCount(3) &&
						!this.InRange(target, 0f, 15f) &&
						!this.IsEnemyNearGoal(12f);
		}
		return false;
	}
	private bool isTryUsingJoukaSkill(IBattlePlayerUnit target)
	{
		// 剣圧発動中にプレイヤーキャラクターと接触したか
		bool ContactTarget(float distance, float heightDiffTolerance, bool ignoreWall) {
			// Captures target from the enclosing method; both local functions are called only
			// after the null check below. The 2.1 lower bound keeps this band from overlapping the
			// 1 to 2 band that ThroughWall uses.
			return IsSameHeight(target, heightDiffTolerance) && InRange(target, 2.1f, distance) && (ignoreWall || !IsWallInSight(target, distance, true));
		}

		// 透けるかのチェック
		bool ThroughWall() {
			return InRange(target, 1f, 2f) && IsWallInSight(target, 2f);
		}

		// These resets run before the null check, so the next isCheckEndJoukaSkill call starts
		// with fresh timers and ControlType None.
		this.pressStartTime = null;
		this.waitReleaseTime = null;
		this.ControlType = StickControlType.None;
		if (target == null) {
			return false;
		}
		// This gauge check runs before the level switch, so it applies at level 1 too. Levels up
		// to 4 then always fire; higher levels fire only in the 10 to 15 band while
		// IsEnemyNearGoal(10f) is false.
		bool flag = this.IsEnemyTeamKeyPowerMax();
		if (flag) {
			if (this.ThinkLevel <= 4) return true;
			// キーパワーゲージスキルがチャージ中ならば、切りに行く
			return this.InRange(target, 10f, 15f) && !this.IsEnemyNearGoal(10f);
		}
		switch (this.ThinkLevel) {
			case 1: return false;
			case 2:	return true;
			// ContactTarget takes the band maximum, the IsSameHeight tolerance and whether walls
			// are ignored. Levels 3 and 4 ignore walls, levels 5 and 6 do not, and levels 7 to 9
			// tighten the tolerance to 0.7 and also accept ThroughWall.
			case 3: return ContactTarget(14, 1, true);
			case 4: return ContactTarget(12, 1, true);
			case 5: return ContactTarget(12, 1, false);
			case 6: return ContactTarget(10, 1, false);
			case 7: return ContactTarget(9, 0.7f, false) || ThroughWall();
			case 8: return ContactTarget(9, 0.7f, false) || ThroughWall();
			case 9: return ContactTarget(9, 0.7f, false) || ThroughWall();
		}
		return false;
	}
	/// <summary>
	/// Called on each update while the button is held; returning true makes renewUseSkillState
	/// release. num is the seconds since the press, and num2 is the seconds since flag, the release
	/// condition, first held. A release needs flag to hold on consecutive updates for 0.15 seconds.
	/// </summary>
	private bool isCheckEndJoukaSkill(IBattlePlayerUnit target, float time)
	{
		if (!this.pressStartTime.HasValue) {
			this.pressStartTime = time;
			this.waitReleaseTime = null;
		}
		float num = time - this.pressStartTime.Value;
		float num2 = (!this.waitReleaseTime.HasValue) ? 0f : (time - this.waitReleaseTime.Value);
		bool flag = false;
		// After 2 seconds, levels up to 3 release at once. Higher levels want the target in the 1
		// to 5.5 band. From level 6 the target must also pass InRangeAngler from this unit's
		// forward with bounds 0 and 30, and levels 8 and 9 add IsSameHeight(target, 0.5f).
		if (num >= 2f) {
			if (this.ThinkLevel <= 3) return true;
			if (this.InRange(target, 1f, 5.5f)) {
				switch (this.ThinkLevel) {
					case 4:
					case 5:
						flag = true; break;
					case 6:
					case 7:
						flag = this.InRangeAngler(this.playerUnit.Rigidbody.transform.forward, this.playerUnit.Rigidbody.position, target.Rigidbody.position, 0f, 30f);
						break;
					case 8:
					case 9:
						flag = this.IsSameHeight(target, 0.5f) && this.InRangeAngler(this.playerUnit.Rigidbody.transform.forward, this.playerUnit.Rigidbody.position, target.Rigidbody.position, 0f, 30f);
						break;
					default: flag = true; break;
				}
			}
		} else if (this.ThinkLevel > 3 && num <= 0.1f && this.InRange(target, 1f, 2f) && this.InRangeAngler(this.playerUnit.Rigidbody.transform.forward, this.playerUnit.Rigidbody.position, target.Rigidbody.position, 0f, 50f)) {
			// Early path: above level 3, within the first 0.1 seconds, with the target in the 1 to
			// 2 band and within the 0 to 50 angle bounds, flag is set only if
			// IsWallInSight(target, 2f, true) also holds.
			if (this.IsWallInSight(target, 2f, true)) {
				flag = true;
			}
		}
		// Once ControlType is Go it stays non-None, so every later update sets flag again. It
		// becomes Go after 0.5 seconds if speed is at most 0.5, which is tested as sqrMagnitude
		// against 0.25.
		if (this.ControlType != StickControlType.None || (num >= 0.5f && (this.playerUnit.Rigidbody.velocity.sqrMagnitude <= Mathf.Pow(0.5f, 2f)))) {
			this.ControlType = StickControlType.Go;
			flag = true;
		}
		// num2 is measured before waitReleaseTime is updated. If flag is first true at 2.00, the
		// calls at 2.00 and 2.10 return false, and the first call at or after 2.15 returns true,
		// clearing pressStartTime and ControlType for the next press.
		if (num2 >= 0.15f) {
			this.pressStartTime = null;
			this.ControlType = StickControlType.None;
			return true;
		}
		if (flag) {
			if (!this.waitReleaseTime.HasValue) {
				this.waitReleaseTime = time;
			}
		} else {
			// Any update with flag false restarts the 0.15 second wait.
			this.waitReleaseTime = null;
		}
		return false;
	}
	/// <summary>
	/// True only while this unit's animation state equals STATE_HASH_UNIQUESKILL002; a null Player
	/// counts as not in the skill.
	/// </summary>
	private bool inChinonSkill() {
		if (playerUnit.Player != null) {
			int animationState = playerUnit.Player.StateBehaviour.Output.animationState;
			if (animationState == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL002) {
				return true;
			}
		}
		return false;
	}
	private void OnChangePhase(GameMainPhaseDefine.Phase fromPhase, GameMainPhaseDefine.Phase toPhase)
	{
		this.isKillNow = false;
	}
	private void OnDown(int killer, int target, int remainSoulCount)
	{
		// Only kills made by this unit set the flag; the target and soul count arguments are not
		// consulted.
		if (killer == this.playerUnit.EntryNumber) {
			this.isKillNow = true;
		}
	}
	private void OnResetDown(int entryNumber)
	{
		this.isKillNow = false;
	}
	/// <summary>
	/// At levels 3 to 9 the skill needs IsWallInSight(target, 2f), and the InRange upper bound
	/// drops by one per level, from 12 to 6.
	/// </summary>
	private bool isTryUsingHighJump(IBattlePlayerUnit target)
	{
		if (target == null) {
			return false;
		}
		switch (this.ThinkLevel) {
			case 1:
				return false;
			case 2:
				return true;
			case 3:
				return	this.InRange(target, 0f, 12f) &&
						this.IsWallInSight(target, 2f);
			case 4:
				return	this.InRange(target, 0f, 11f) &&
						this.IsWallInSight(target, 2f);
			case 5:
				return	this.InRange(target, 0f, 10f) &&
						this.IsWallInSight(target, 2f);
			case 6:
				return	this.InRange(target, 0f, 9f) &&
						this.IsWallInSight(target, 2f);
			case 7:
				return	this.InRange(target, 0f, 8f) &&
						this.IsWallInSight(target, 2f);
			case 8:
				return	this.InRange(target, 0f, 7f) &&
						this.IsWallInSight(target, 2f);
			case 9:
				return	this.InRange(target, 0f, 6f) &&
						this.IsWallInSight(target, 2f);
		}
		return false;
	}
	private bool isTryUsingOniSearch(IBattlePlayerUnit target, List<IBattlePlayerUnit> enemyInSightList)
	{
		// Presses at every level, including level 1, whenever there is no target or the target is
		// down.
		return target == null || target.TeamMember.IsDown;
	}
	/// <summary>
	/// Levels 2 to 5 share one band. From level 6, both InRange bounds grow, reaching 5 to 20 at
	/// level 9.
	/// </summary>
	private bool isTryUsingSpeedUp(IBattlePlayerUnit target)
	{
		if (target == null) {
			return false;
		}
		switch (this.ThinkLevel) {
			case 1:
				return false;
			case 2:
				return this.InRange(target, 0f, 10f);
			case 3:
				return this.InRange(target, 0f, 10f);
			case 4:
				return this.InRange(target, 0f, 10f);
			case 5:
				return this.InRange(target, 0f, 10f);
			case 6:
				return this.InRange(target, 1f, 11f);
			case 7:
				return this.InRange(target, 1f, 14f);
			case 8:
				return this.InRange(target, 3f, 17f);
			case 9:
				return this.InRange(target, 5f, 20f);
		}
		return false;
	}
	/// <summary>
	/// From level 6, the InRange bounds move upward, ending at 20 to 30 for level 9. Higher levels
	/// therefore use it only when InRange reports those larger values.
	/// </summary>
	private bool isTryUsingCamouflage(IBattlePlayerUnit target)
	{
		if (target == null) {
			return false;
		}
		switch (this.ThinkLevel) {
			case 1:
				return false;
			case 2:
				return this.InRange(target, 0f, 10f);
			case 3:
				return this.InRange(target, 0f, 10f);
			case 4:
				return this.InRange(target, 0f, 10f);
			case 5:
				return this.InRange(target, 0f, 10f);
			case 6:
				return this.InRange(target, 10f, 15f);
			case 7:
				return this.InRange(target, 13f, 20f);
			case 8:
				return this.InRange(target, 18f, 25f);
			case 9:
				return this.InRange(target, 20f, 30f);
		}
		return false;
	}
	private bool isTryUsingChargeMainSkillGauge(IBattlePlayerUnit target)
	{
		// target is not read, so no null check is needed. From level 2, it presses whenever
		// CanUseMyMainSkillGauge(Skill.Unique) is false.
		switch (this.ThinkLevel) {
			case 1: return false;

			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			case 9:
				return !this.CanUseMyMainSkillGauge (Skill.Unique);
		}
		return false;
	}
	private bool isTryUsingReturnBase(IBattlePlayerUnit target)
	{
		bool result;
		// With no live target, it fires only at level 7 or above, when isKillNow is set and
		// IsTargetPlayerNearGoal(this unit, 15f) is false. With a target, every level from 2 wants
		// this unit not near goal at 15 and the target near goal at a level-dependent bound. The
		// target must also be outside a 0 to 9 band (levels 2 to 5) or a 0 to 4 band (levels 6 to
		// 9).
		if (target == null || target.TeamMember.IsDown) {
			if (this.ThinkLevel >= 7 && this.isKillNow && !this.IsTargetPlayerNearGoal(this.playerUnit, 15f)) {
				result = true;
			} else {
				result = false;
			}
		} else {
			switch (this.ThinkLevel) {
				case 1: return false;
				case 2:
					result = (!this.IsTargetPlayerNearGoal(this.playerUnit, 15f) && this.IsTargetPlayerNearGoal(target, 15f) && !this.InRange(target, 0f, 9f));
					break;
				case 3:
					result = (!this.IsTargetPlayerNearGoal(this.playerUnit, 15f) && this.IsTargetPlayerNearGoal(target, 15f) && !this.InRange(target, 0f, 9f));
					break;
				case 4:
					result = (!this.IsTargetPlayerNearGoal(this.playerUnit, 15f) && this.IsTargetPlayerNearGoal(target, 15f) && !this.InRange(target, 0f, 9f));
					break;
				case 5:
					result = (!this.IsTargetPlayerNearGoal(this.playerUnit, 15f) && this.IsTargetPlayerNearGoal(target, 15f) && !this.InRange(target, 0f, 9f));
					break;
				case 6:
					result = (!this.IsTargetPlayerNearGoal(this.playerUnit, 15f) && this.IsTargetPlayerNearGoal(target, 10f) && !this.InRange(target, 0f, 4f));
					break;
				case 7:
					result = (!this.IsTargetPlayerNearGoal(this.playerUnit, 15f) && this.IsTargetPlayerNearGoal(target, 12f) && !this.InRange(target, 0f, 4f));
					break;
				case 8:
					result = (!this.IsTargetPlayerNearGoal(this.playerUnit, 15f) && this.IsTargetPlayerNearGoal(target, 14f) && !this.InRange(target, 0f, 4f));
					break;
				case 9:
					result = (!this.IsTargetPlayerNearGoal(this.playerUnit, 15f) && this.IsTargetPlayerNearGoal(target, 15f) && !this.InRange(target, 0f, 4f));
					break;
				default: result = false; break;
			}
		}
		return result;
	}
	public override bool isChangeCurrentSkill()
	{
		// Returns true to switch the selected skill; nothing switches while charging or below
		// CHANGE_SELECT_SKILL_THRESHOLD_LEVEL. If the selected skill is not Skill.Unique, skill is
		// Unique and the result is CanUse(Skill.Unique). If Unique is selected, skill is NONE. The
		// result is then CanUse(Skill.NONE) when Unique is unusable, and false otherwise.
		if (this.IsChargingSkillMotion()) {
			return false;
		}
		if (this.ThinkLevel < CHANGE_SELECT_SKILL_THRESHOLD_LEVEL) {
			return false;
		}
		IPlayerSkillUseCase playerSkill = this.playerUnit.PlayerSkill;
		var skill = (playerSkill.SelectedSkill != Skill.Unique) ? Skill.Unique : Skill.NONE;
		// 奥義使用可能なら切り替える
		if (skill == Skill.Unique) {
			if (playerSkill.CanUse(Skill.Unique)) {
				return true;
			}
		}
		// 持参しているのが奥義だけの場合の対策
		if (!playerSkill.CanUse(Skill.Unique)) {
			if (playerSkill.CanUse(skill)) {
				return true;
			}
		}

		return false;
	}

	public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList)
	{
		// Always targets the enemy, whatever the current action or list of visible enemies.
		return CpuTargetAction.TO_ENEMY;
	}

	/// <summary>
	/// スキルボタン押している間の振り向く場所を指し示します
	/// </summary>
	/// <param name="playerUnit"> PlayerUnit </param>
	/// <param name="targetBPU"> Enemy Unit </param>
	/// <returns></returns>
	public override Vector3 TurningPos(IBattlePlayerUnit playerUnit, IBattlePlayerUnit targetBPU)
	{
		// ControlType, set by the KurehaIssen and JoukaSlash end checks, picks the facing point.
		// Watch uses the sideways point; Go and any other value face the target's position.
		switch (this.ControlType)
		{
		case ACpuThinkUseSkillTiming.StickControlType.Go:
			return targetBPU.Rigidbody.position;
		case ACpuThinkUseSkillTiming.StickControlType.Watch:
			return TurningPosByKurehaIssen(playerUnit, targetBPU);
		default:
			return targetBPU.Rigidbody.position;
		}
	}

	/// <summary>
	/// 剣戟で対象を見続けるとき用
	/// 
	/// 監視態勢ならば、敵のいる側へ自分の正面から90度回した位置を指し示す。
	/// 向きが頻繁に切り替わらないよう、一度決めた向きはしばらく維持する。
	/// </summary>
	/// <returns>剣戟発動時、見続ける対象を返す。</returns>
	private Vector3 TurningPosByKurehaIssen(IBattlePlayerUnit playerUnit, IBattlePlayerUnit targetBPU)
	{
		// Worked case: forward is (0,0,1) and the enemy sits at (1,0,0) relative. Vector3.Cross
		// gives y = 1 and Vector3.Angle gives 90, which exceeds angleThreshold, so the conclusion
		// is Right. The returned point is then one unit to this unit's right.
		Rigidbody rb_player = playerUnit.Rigidbody; // プレイヤーのRigidBody情報

		Vector3 pFrontVec = rb_player.transform.forward; // プレイヤー正面
		if (targetBPU == null) {
			// 対象が居なければ、前方向に向く
			return rb_player.position + rb_player.transform.forward;
		}

		// プレイヤー―敵のベクトル
		Vector3 pEnemyVec = targetBPU.Rigidbody.position - rb_player.position;
		pEnemyVec.y = 0; // 軸上にターゲットが上下にブレても向いた先が上下左右に合わないように
		Vector3 pCrossResult = Vector3.Cross(pFrontVec, pEnemyVec); // プレイヤーの正面ベクトルと敵へのベクトルの外積
		float theta = Vector3.Angle(pFrontVec, pEnemyVec); // ベクトルのなす角度

		Direction conclusion = Direction.None;
		// Within angleThreshold degrees of straight ahead, the side is None, which faces forward.
		// Beyond the threshold, a cross product y of exactly 0, as with an enemy straight behind,
		// counts as Left.
		if (theta > angleThreshold) {
			// pCrossResult.y が0以下のとき左向きに振る。正のときだけ、右向きに振る。
			if (pCrossResult.y <= 0) {
				conclusion = Direction.Left;
			} else if (pCrossResult.y > 0) {
				conclusion = Direction.Right;
			}
		} else {
			// angleThreshold 以下
			conclusion = Direction.None;
		}

		// 大きく一度向き直ったとき、しばらくは最後に決めた向きを変えないようにする（ターゲットが一定の半球範囲を行ったり来たりするときに大きく貼り付けないように）
		// 決めた方向と同じものが出てくるときは、ペナルティのリフレッシュを行う。
		if (conclusion != direction) {
			// Any mismatch, to the other side or to None, spends the penalty. With
			// refreshPenaltyTime 0.25 and 60 updates per second, about 15 consecutive mismatching
			// updates are needed before direction changes.
			refreshPenaltyRemainTime -= Time.deltaTime; // ペナルティリフレッシュ
			if (refreshPenaltyRemainTime <= 0) {
				refreshPenaltyRemainTime = 0f;
				direction = conclusion;	// 現在の向くべき向きをリフレッシュする。
			}
		} else if (conclusion == direction) {
			// A matching conclusion refills the countdown, so brief flickers toward another side
			// do not switch the kept direction.
			refreshPenaltyRemainTime = refreshPenaltyTime;
		}

		// 決めた方向に応じて回転させる。
		float rotationBeta = 0;	// 剣戟の度、向く方向
		switch (direction) {
		case Direction.Left:  rotationBeta = -90; break;
		case Direction.Right: rotationBeta =  90; break;
		}
		// transform.forward is unit length, so the point is one unit away. It is rotated 90
		// degrees left or right about the vertical axis, or left straight ahead for None.
		return rb_player.position + Quaternion.Euler(0, rotationBeta, 0) * pFrontVec;
	}
}
