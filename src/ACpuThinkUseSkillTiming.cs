using static ChaseGame.GameConstants;
using static PlayerCharaStateKey;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキル使用を考える タイミング 
/// </summary>
public abstract class ACpuThinkUseSkillTiming : ACpuThinkAction
{
    /// <summary> スキルボタンの状態 </summary>
    public enum CpuSkillButtonState
    {
        Release,	// 押していない
        Press,		// 押している
    }
    
    /// <summary>
    /// スティックの制御状態。
    /// CcpPlayerStateをスキル用に変換した物
    /// </summary>
    protected enum StickControlType
    {
        None,
        Go,
        Watch,
    }

    /// <summary> スキルボタンの状態 </summary>
    public CpuSkillButtonState State { get; protected set; } = CpuSkillButtonState.Release;

    /// <summary> スキル動作に入っているか </summary>
    protected bool		inSkillMotion;

    /// <summary> スキルでスティックの操作可能な状態か</summary>
    protected StickControlType ControlType;
    
    /// <summary>
    /// スキル中かどうかをCCPStateで読み替えて返す
    /// </summary>
    public bool IsControledBySkill()
    {
        // Both flags are required: being in the skill motion with ControlType None does not count
        // as skill control.
        return inSkillMotion && ControlType != StickControlType.None;
    }

    /// <summary>
    /// 品位移動のチャージ動作が終了しているか？
    /// </summary>
    public bool IsChargingSkillMotion()
    {
        // Guards against a missing Player before the animation state is read.
        if (playerUnit.Player == null) return false;
        if (State != CpuSkillButtonState.Press) return false;
        var currentState = playerUnit.Player.StateBehaviour.Output.animationState;

        // Counts as charging only while the button is held and the state is the skill start or
        // idle.
        if (currentState != PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006START &&
            currentState != STATE_HASH_IDLE) return false;
        return inSkillMotion;
    }

    /// <summary> スキル使用不可ロック </summary>
    public bool IsLock { get; protected set; }
    /// <summary> ロック開始時間 </summary>
    protected float startLockUseSkillTime;
    /// <summary>
    /// スキルを使用不可にする
    /// </summary>
    /// <param name="activateTime"> ロック開始時間 </param>
    public void LockUseSkill(float activateTime)
    {
        // Only sets the lock here; this class never clears IsLock, so its reset is left to
        // subclasses.
        IsLock = true;
        startLockUseSkillTime = activateTime;
    }
    
    /// <summary>
    /// スキル使用状態の更新
    /// </summary>
    /// <param name="activateTime">スキルを起動した時間</param>
    public abstract void renewUseSkillState(IBattlePlayerUnit target, List<IBattlePlayerUnit> enemyInSightList,
        float activateTime);
    
    /// <summary>
    /// スキルボタンの再押下判定
    /// </summary>
    public abstract bool isChangeCurrentSkill();
    
    /// <summary>
    /// 棒立ちの高品位プレイヤーを追う移動かどうか
    /// </summary>
    public abstract Vector3 TurningPos(IBattlePlayerUnit playerUnit, IBattlePlayerUnit targetBPU);

    /// <summary>
    /// Resets only the button state; the lock, motion flag and control type keep their values.
    /// </summary>
    public override void ResetState()
    {
        State = CpuSkillButtonState.Release;
    }

}
