/*
 * Tracks the skill types currently shown and drives the animator's integer parameter "State": In
 * when a skill starts, Idle once no skill remains. The list is rebuilt on enable and emptied on
 * disable, so toggling the object resets the count.
 */
using ChaseGame;
using System.Collections.Generic;
using UnityEngine;

/// <summary>スキル情報表示のアニメーションを切り替える</summary>
public class UIInfoPushButton : MonoBehaviour
{
    /// <summary>情報表示アニメーター</summary>
    [SerializeField]
    private Animator infoAnimator;

    /// <summary>表示中スキルリスト</summary>
    private List<GameConstants.SkillType> activeSkillList;

    /// <summary>アニメーションハッシュID</summary>
    private int stateHashId;

    /// <summary>アニメーター状態</summary>
    private enum State
    {
        Idle,
        In,
    }

    private void OnEnable()
    {
        activeSkillList = new List<GameConstants.SkillType>();
        stateHashId = Animator.StringToHash("State");
    }

    private void OnDisable()
    {
        activeSkillList.Clear();
    }

    /// <summary>スキル情報表示開始</summary>
    public void StartEffect(GameConstants.SkillType type)
    {
        // Duplicates are kept, so a type started twice needs two EndEffect calls before Idle.
        // Remove takes out one occurrence and ignores types that are absent.
        activeSkillList.Add(type);
        if (activeSkillList.Count > 0)
        {
            infoAnimator?.SetInteger(stateHashId, (int)State.In);
        }
    }

    /// <summary>スキル情報表示終了</summary>
    public void EndEffect(GameConstants.SkillType type)
    {
        activeSkillList.Remove(type);
        if (activeSkillList.Count <= 0)
        {
            infoAnimator?.SetInteger(stateHashId, (int)State.Idle);
        }
    }
}
