using System;
using ChaseGame;

/// <summary>
/// Team-wide skill buff.
/// </summary>
public interface ISkillTeamBuff : IDisposable
{
    /// <summary>
    /// スキル全体バフの有効状態が切り替わったときのイベント
    /// param1 entryNumber
    /// param2 AID
    /// param3 skillData
    /// param4 skillLevel
    /// param5 enable
    /// </summary>
    Action<int, int, SkillDataParam, int, bool> OnChangeEnable { get; set; }
    
    
    /// <summary>
    /// Turns the buff on for the aid from actEntryNumber.
    /// </summary>
    void Activate(int actEntryNumber, int aid, SkillDataParam param, int skillLevel);
    
    /// <summary>
    /// Turns the buff off again, matched by actEntryNumber and aid.
    /// </summary>
    void Deactivate(int actEntryNumber, int aid);
}
