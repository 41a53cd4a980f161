/*
 * Null-object versions of the game's judgement interfaces: methods have empty bodies or return a
 * constant false or 0, so a caller can plug one in where a judgement object is required but its
 * rules must never apply. Event properties can be assigned but are never raised here.
 * NoSkillJudgement is the only class that holds state, pointing its sub-judgements at other no-op
 * instances.
 */
using ChaseGame;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All three phase queries stay false whatever the setter and transition methods are called with.
/// </summary>
public class NoPhaseJudgement : IGameMainPhaseJudge
{
	public bool IsOverBattle => false;

	public bool IsOverTime => false;

	public bool IsSuddenDeath => false;
	public void Dispose() { }
	public void SetBattleIsOver(bool isOver) { }
	public void BattleIsOvered() { }
	public void IntoOverTime() { }
	public void IntoSuddenDeath() { }
}

public class NoAttackJudgement : IAttackJudgement
{
	/// <summary>
	/// Get-only auto-properties with no initializer, so LastKiller, LastTarget and SkillKiller
	/// always read null.
	/// </summary>
	public BattlePlayerUnit LastKiller { get; }
	public BattlePlayerUnit LastTarget { get; }

	public IBattlePlayerUnit SkillKiller { get; }

	/// <summary>
	/// Also never assigned, so a caller reading it gets null rather than an empty list.
	/// </summary>
	public List<IBattlePlayerUnit> TargetList { get; }

	public void ClearTarget() { }
	/// <summary>
	/// Both hit checks return false, so nothing is ever hit through this object and no killer or
	/// target is recorded.
	/// </summary>
	public bool SingleHitCheck(BattlePlayerUnit attacker, BattlePlayerUnit target) { return false; }
	public bool MultiHitCheck(IBattlePlayerUnit attacker, IBattlePlayerUnit target) { return false; }

	public void ChangeNoDamageMode(bool enable) { }
}

public class NoRespawnJudgement : IRespawnJudgement
{
	public void Dispose() { }
	public void Entry(int killerEntryNumber, int entryNumber) { }
	public void Reset() { }
}

public class NoRoleJudgement : IRoleJudgement
{
	public void Dispose() { }
	public void ChangeStarted() { }
	public void ChangeCompleted() { }

	/// <summary>
	/// OnReady can be subscribed to but is never invoked, and IsChangeReady never becomes true.
	/// </summary>
	public Action OnReady { get; set; }
	public bool IsChangeReady => false;
}

public class NoChargePointJudgement : IChargePointJudgement
{
	/// <summary>
	/// Both events can be assigned but are never raised; Enter, Stay and Leave ignore their
	/// arguments.
	/// </summary>
	public Action<int, int> OnEnter { get; set; }
	public Action<int> OnLeave { get; set; }
	public void Dispose() { }
	public void Enter(int entryNumber, int chargePointId) { }
	public void Stay(int entryNumber, int chargePointId) { }
	public void Leave(int entryNumber) { }
}

public class NoCheckPointJudgement : ICheckPointJudgement
{
	public void Dispose() { }
	/// <summary>
	/// Neither okCallback passed to Check nor the one passed to CheckFull is ever invoked.
	/// </summary>
	public void Check(int checkPointId, int EntryNumber, GameConstants.Role role, BattleTeamDefs.EntryTeam team, Action okCallback) { }
	public void CheckFull(Action okCallback) { }
}

public class NoShutterJudgement : IShutterJudgement
{
	/// <summary>
	/// The shutter events are never raised, and both checks below return false.
	/// </summary>
	public Action<int, ISwitchedShutter> OnCloseShutter { get; set; }
	public Action<int, ISwitchedShutter> OnCrushShutter { get; set; }

	public void Dispose() { }

	public void StayCheck(int entryNumber, ISwitchedShutter shutter) { }
	public bool AttackCheck(int attackerEntryNumber, ISwitchedShutter shutter) { return false; }

	public bool CloseShockCheck(int wakeupEntryNumber, int sufferEntryNumber) { return false; }
}

public class NoSkillJudgement : ISkillJudgement
{
	/// <summary>
	/// Sub-judgements start as their own no-op instances, so callers reaching through these
	/// properties get objects rather than null.
	/// </summary>
	public IPineBombJudgement PineBombJudgement { get; set; } = new NoPineBombJudgement();
	public IAilesMauditasJugdement AilesMauditasJugdement { get; set; } = new NoAilesMauditasJugdement();
	public IMiyomiChokureiJudgement MiyomiChokureiJudgement { get; set; } = new NoMiyomiChokureiJudgement();
	public IWaterMelonLandMineJudgement WaterMelonLandMineJudgement { get; set; } = new NoWaterMelonLandMineJudgement();

	/// <summary>
	/// After Dispose, PineBombJudgement and AilesMauditasJugdement read null while the other two
	/// keep their instances.
	/// </summary>
	public void Dispose()
	{
		PineBombJudgement = null;
		AilesMauditasJugdement = null;
	}

	/// <summary>
	/// Both CanUse overloads refuse every entry number and skill.
	/// </summary>
	public bool CanUse(int entryNumber) { return false; }
	public bool CanUse(int entryNumber, GameConstants.Skill skill) { return false; }
	public void GaugeUse(int entryNumber) { }
	public void Activate(int entryNumber, int activatedId) { }
	public void Finish(int entryNumber, int activatedId, bool cancel) { }
	public void ApplyEffect(int target, SkillDataParam param, int skillLevel, bool enable) { }
	public void ApplyTeamEffect(int actor, int target, SkillDataParam param, int skillLevel, bool enable) { }
}

public class NoPlayerKeyPowerRuleJudgement : IPlayerKeyPowerRuleJudgement
{
	public void Dispose() { }
	/// <summary>
	/// CanCharge is always false, and the Try methods ignore their calls.
	/// </summary>
	public bool CanCharge(int entryNumber) { return false; }
	public void TryCharge(int entryNumber) { }
	public void TryCancel(int entryNumber) { }
	public void TryAutoCharge(int entryNumber) { }
	public void TryCancelAutoCharge(int entryNumber) { }
}

public class NoEscapeJudgement : IEscapeJudgement
{
	public void Dispose() { }
	public void EnterCheck(int entryNumber) { }
	/// <summary>
	/// DebugEnter does nothing either.
	/// </summary>
	public void DebugEnter() { }
}

public class NoItemJudgement : IItemJudgement
{
	/// <summary>
	/// Neither item query ever reports true; use and effect calls are ignored.
	/// </summary>
	public bool CanUseItem(int entryNumber) { return false; }
	public bool CheckIsPossessItem(int entryNumber) { return false; }
	public void UseItem(int entryNumber) { }
	public void Activate(int entryNumber, int activatedId) { }
	public void ApplyEffect(int entryNumber, int itemId, bool enable) { }
}

public class NoStunJudgement : IStunJudgement
{
	/// <summary>
	/// Hits are never reported, and every stun method ignores its arguments.
	/// </summary>
	public bool CheckHit(int entryNumber, BattleTeamDefs.EntryTeam team) { return false; }
	public void Dispose() { }
	public void ShutterStun(int actEntryNumber, int effectEntryNumber) { }
	public void SakasamaStunKeyReduceRate(int entryNumber, int power) { }
	public void SkillStun(int actEntryNumber, int entryNumber, GameConstants.SkillType skillType) { }
	public void Stun(int actEntryNumber, int entryNumber, float time) { }
	public void ItemStun(int? actEntryNumber, GameConstants.ItemType itemId, int effectEntryNumber) { }
}
public class NoBreakableJudgement : IBreakableObjectJudgement
{
	/// <summary>
	/// Breakable objects are never reported as hit.
	/// </summary>
	public bool AttackCheck(int attackerEntryNumber, IBreakableObject iBO) { return false; }
}

public class NoAssistKillJudgement : IAssistKillJudgement
{
	/// <summary>
	/// Returns 0 whatever entry numbers are given; CalculateBootSkillAssistPoint below returns 0
	/// too.
	/// </summary>
	public int CalculateAssistKillPoint(int targetEntryNumber, int killerEntryNumber, int killTargetEntryNumber)
	{
		return 0;
	}
	public void Dispose() { }
	public void OnServerFixiedUpdate() { }
	public void SetActivateingSkill(int entryNumber, GameConstants.SkillType type) { }
	public int CalculateBootSkillAssistPoint(int entryNumber, GameConstants.SkillType type) { return 0; }
}
