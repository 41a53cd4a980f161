using ChaseGame;
using UnityEngine;

/// <summary>
/// タイミング行動：チュートリアル用
/// </summary>
public class CpuThinkUseSkillTimingTutorial : ACpuThinkUseSkillTiming
{
    /// <summary>
    /// 行動の更新
    /// </summary>
	/// <param name="target"></param>
    /// <param name="list"></param>
	/// <param name="activateTime"></param>
    public override void renewUseSkillState(IBattlePlayerUnit target, System.Collections.Generic.List<IBattlePlayerUnit> list, float activateTime)
    {
		// The tutorial opponent never presses its skill button: whatever target, list or time it
		// is given, the state is set to Release.
		this.State = CpuSkillButtonState.Release;
    }

    /// <summary>
    /// 目標を更新する
    /// </summary>
    /// <param name="cpuTargetAction">ターゲットの行動</param>
    /// <param name="inSightEnemyList">視界にいる敵のリスト</param>
    /// <returns>目標の行動</returns>
    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, System.Collections.Generic.List<IBattlePlayerUnit> inSightEnemyList)
    {
        // Always heads for an enemy, whatever the current action or who is in sight.
        return CpuTargetAction.TO_ENEMY;
    }

	/// <summary>
    /// 現在選択してスキルを変更できるか
    /// </summary>
    /// <returns>変更ならTrue</returns>
	public override bool isChangeCurrentSkill()
	{
		return false;
	}

	/// <summary>
	/// プレイヤーが向くための位置を作る
	/// </summary>
	/// <param name="playerUnit"></param>
	/// <param name="targetBPU"></param>
	/// <returns></returns>
	public override Vector3 TurningPos(IBattlePlayerUnit playerUnit, IBattlePlayerUnit targetBPU)
	{
		Transform trans = playerUnit.Rigidbody.transform;
		// Faces a point one unit ahead on its own forward axis, so the unit keeps its heading and
		// never turns toward the target.
		return trans.position + trans.forward;
	}
}
