/*
 * Server-side hit test for attacks that carries bookkeeping between calls until ClearTarget resets
 * it. SingleHitCheck keeps the attacker and target pair with the smallest 3D distance as
 * LastKiller and LastTarget, while MultiHitCheck keeps the first attacker as SkillKiller and
 * collects distinct targets. Both accept only an opponent in the Getter role that is not down or
 * invincible, and both return false while no-damage mode is on in a debug build.
 */
using ChaseGame;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServerAttackJudgement : IAttackJudgement
{
	private IInvincibleTimeStore invincibleTimeStore;

	private BattlePlayerUnit lastKiller;
	private BattlePlayerUnit lastTarget;

	private bool isNoDamageMode;

	private IBattlePlayerUnit skillKiller;
	private List<IBattlePlayerUnit> targetList;

	public BattlePlayerUnit LastKiller { get { return lastKiller; } }
	public BattlePlayerUnit LastTarget { get { return lastTarget; } }

	/// <summary>
	/// In non-debug builds ChangeNoDamageMode has no effect on hits.
	/// </summary>
	private bool IsDebugNoDamageMode { get { return isNoDamageMode && Debug.isDebugBuild; } }

	public IBattlePlayerUnit SkillKiller { get { return skillKiller; } }
	public List<IBattlePlayerUnit> TargetList { get { return targetList; } }

	/// <summary>
	/// Smallest squared distance seen since the last ClearTarget; it carries across calls.
	/// </summary>
	private float sqrDistance = float.MaxValue;

	public ServerAttackJudgement(IGameMainDataStores iGMDS)
	{
		invincibleTimeStore = iGMDS.InvincibleTimeStore;
		targetList = new List<IBattlePlayerUnit>();

		isNoDamageMode = false;
	}

	public void ClearTarget()
	{
		lastKiller = null;
		lastTarget = null;
		sqrDistance = float.MaxValue;

		skillKiller = null;
		targetList.Clear();
	}

	public bool SingleHitCheck(BattlePlayerUnit attacker, BattlePlayerUnit target)
	{
		bool hit = false;

		if (IsDebugNoDamageMode) return false;

		if (!invincibleTimeStore.IsInvincible(target.EntryNumber))
		{
			if (attacker != target && attacker.TeamMember.Team != target.TeamMember.Team)
			{
				var teamMember = target.TeamMember;
				if (teamMember.Role == GameConstants.Role.Getter && !teamMember.IsDown)
				{
					var dis = target.GameObject.transform.position - attacker.GameObject.transform.position;
					// A strict less-than keeps the earlier pair on a tie; hit is true even when
					// this pair is not the closest.
					if (dis.sqrMagnitude < sqrDistance)
					{
						sqrDistance = dis.sqrMagnitude;
						lastKiller = attacker;
						lastTarget = target;
					}
					hit = true;
				}
			}
		}

		return hit;
	}

	public bool MultiHitCheck(IBattlePlayerUnit attacker, IBattlePlayerUnit target)
	{
		bool hit = false;

		if (IsDebugNoDamageMode) return false;

		if (!invincibleTimeStore.IsInvincible(target.EntryNumber))
		{
			if (attacker != target && attacker.TeamMember.Team != target.TeamMember.Team)
			{
				var teamMember = target.TeamMember;
				if (teamMember.Role == GameConstants.Role.Getter && !teamMember.IsDown)
				{
					// The first qualifying attacker stays SkillKiller until ClearTarget.
					if (null == skillKiller)
					{
						skillKiller = attacker;
					}
					if(!targetList.Contains(target))
					{
						targetList.Add(target);
					}
					hit = true;
				}
			}
		}

		return hit;
	}

	public void ChangeNoDamageMode(bool enable)
	{
		isNoDamageMode = enable;
	}
}
