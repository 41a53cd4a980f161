/*
 * Groups the match's rule judgements behind one object, so game code reaches the phase, attack,
 * stun, respawn, role, charge, shutter, skill, item and other checks through a single reference.
 */
using System;

public interface IRuleJudgements : IDisposable
{
    /// <summary>
    /// InGame中のみ発生する、ルール名が変更した時に呼ばれるメソッド
    /// Changedとあるが、名前が適応前にセットされる
    /// </summary>
    /// <returns></returns>
    Action ChangedToServer { get; set; }
    /// <summary>
    /// Each slot has a public setter, so an implementation can be put in or swapped after
    /// construction.
    /// </summary>
    IGameMainPhaseJudge Phase { get; set; }
    IAttackJudgement Attack { get; set; }
    IStunJudgement Stun { get; set; }
    IRespawnJudgement Respawn { get; set; }
    IRoleJudgement Role { get; set; }
    IChargePointJudgement ChargePoint { get; set; }
    ICheckPointJudgement CheckPoint { get; set; }
    IShutterJudgement Shutter { get; set; }
    IBreakableObjectJudgement BreakableObject { get; set; }
    IDashGauge DashGauge { get; set; }
    /// <summary>
    /// Unlike the plain value judgements, this one also has a per-frame update that takes the dash
    /// gauge and team store.
    /// </summary>
    ISpeedrateMultiplayUpJudgement SpeedrateMultiplayUpJudgement { get; set; }
    ISpeedrateNonMultiplayUpJudgement SpeedrateNonMultiplayUpJudgement { get; set; }
    /// <summary>
    /// Uses the same interface type as the slot above but is a separate slot that holds the
    /// area-effect speed rate.
    /// </summary>
    ISpeedrateNonMultiplayUpJudgement SpeedRateByAreaEffect { get; set; }
    IWinLoseTeamJudgement WinLoseTeamJudgement { get; set; }
    IClientDanger ClientDanger { get; set; }
    ISkillJudgement SkillJudgement { get; set; }
    IAbilityJudgement AbilityJudgement { get; set; }
    IItemJudgement ItemJudgement { get; set; }
    IPlayerKeyPowerRuleJudgement PlayerKeyPowerRuleJudgement { get; set; }
    IEscapeJudgement EscapeJudgement { get; set; }
    IAssistKillJudgement AssistKillJudgement { get; set; }
    ISakasamaJudgement SakasamaJudgement { get; set; }
}
