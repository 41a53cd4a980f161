/*
 * Holds per-player state shared by the controller and its states: dash flags, wall push data, jump
 * abilities, and the skill and ability records. Skills are kept by activation id along with a
 * count per skill type, so that ExistsSkill can answer by type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ChaseGame;
using static ChaseGame.GameConstants;

// スキル情報
public class SkillActivation
{
	public int			activateId;
	public SkillDataParam	skillData;
	public int			level;
};

// アビリティ情報
public class AbilityActivation
{
	public AbilityActivation(int aId)
	{
		abilityId = aId;
		sfxInstanceId = null;
	}
	public int abilityId;
	public int? sfxInstanceId;
};

public class StateBehaviourShareData
{
	public Vector3		AttackVelocity;
	public string			AttackVoicePattern;
	public bool				IsDashing;
	public bool				dashing;
	public bool				dashBtnEnable;
	public bool				isBootSkill;
	public bool				skill003Call;		//PlayerSkillUseCase.skill003Enableの値が変化する前を保持する必要がある要素
	public bool				abilityJumpableOnWall;
	public bool				abilityDashableInAction;
	public bool				jumpThroughWall;
	public GameConstants.GimmickMotionType gimmickMotion;
	public float addJumpPower = 0;
	public RecastTime SlidingRecast = new RecastTime(0.0f, 0.25f);
	public float stunTime;  //初めて喰らう感じがでない問題対処
	public Vector3 wallMoveVector;
	public float wallMoveTimer;
	public int wallMoveIndex;
	public PlayerFastInput fastInput = new PlayerFastInput();

	//スキルを持っている場合の情報を保持
	protected Dictionary<int, SkillActivation> activateSkills = new Dictionary<int, SkillActivation>();
	protected Dictionary<SkillType, int> haveSkill = new Dictionary<SkillType, int>();
	private Dictionary<int, SkillActivation> activatedSkillsCheck = new Dictionary<int, SkillActivation>();

	// 状態遷移条件を満たしたプレイヤーの識別番号
	public int	changeStatesCondisionPlayerEntryNumber	= -1;

	/// <summary>
	/// Dictionary.Add throws on a duplicate activateId, so an id can be added again only after it
	/// has been removed.
	/// </summary>
	public void AddSkill(int activateId, SkillActivation skill)
	{
		activateSkills.Add(activateId, skill);
		if (haveSkill.ContainsKey(skill.skillData.SkillType))
		{
			haveSkill[skill.skillData.SkillType]++;
		}
		else
		{
			haveSkill.Add(skill.skillData.SkillType, 1);
		}
	}

	public bool ExistsSkill(SkillType skillType)
	{
		// The key stays after the count drops to 0, so the count check is what decides.
		return haveSkill.ContainsKey(skillType) && haveSkill[skillType] > 0;
	}

	/// <summary>
	/// An unknown id logs an error and changes nothing. For example, adding two skills of one type
	/// and removing one leaves a count of 1.
	/// </summary>
	public void RemoveSkill(int activateId)
	{
		if (!activateSkills.ContainsKey(activateId))
		{
			Debug.LogError(System.String.Format("{0} RemoveSkill error {1}", this.GetType(), activateId));
			return;
		}

		var skillType = activateSkills[activateId].skillData.SkillType;
		activateSkills.Remove(activateId);
		haveSkill[skillType]--;
	}

	/// <summary>
	/// Returns the activateId stored in each skill object, not the dictionary key.
	/// </summary>
	public List<int> ActivateIds(SkillType skillType)
	{
		var list = new List<int>();
		foreach (var skill in activateSkills)
		{
			if (skill.Value.skillData.SkillType == skillType)
			{
				list.Add(skill.Value.activateId);
			}
		}
		return list;
	}

	// アビリティを追加
	public void AddAbility(AbilityActivation ability)
	{
		activateAbilities.Add(ability);
	}

	// アビリティに紐づいたオーディオオブジェクトを設定
	public void SetAbilitySFXInstanceId(int abilityId, int? instanceId)
	{
		activateAbilities.FirstOrDefault(x => x.abilityId == abilityId).sfxInstanceId = instanceId;
	}

	// アビリティに紐づいたオーディオオブジェクトを取得
	public int? GetAbilitySFXInstanceId(int abilityId)
	{
		var ability = activateAbilities.FirstOrDefault(x => x.abilityId == abilityId);
		if (ability == null)
		{
			return null;
		}
		return ability.sfxInstanceId;
	}

	// アビリティを削除
	public void RemoveAbility(int abilityId)
	{
		var ability = activateAbilities.FirstOrDefault(x => x.abilityId == abilityId);
		activateAbilities.Remove(ability);
	}
	
	/// <summary>
	/// A list, so duplicate ability ids are possible; every lookup acts on the first match.
	/// </summary>
	protected List<AbilityActivation> activateAbilities = new List<AbilityActivation>();
}
