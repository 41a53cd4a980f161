/*
 * Trigger volume that applies a configured area effect to players and decides how long the effect
 * lasts. Entering always raises OnTriggerEnterPlayer. The matching OnTriggerExitPlayer comes from
 * a per-collider countdown in durationList, which FixedUpdateOnServer ticks down. With
 * isContinueEffectInThis, the countdown starts when the player leaves, so the effect lasts while
 * inside plus effectDuration; otherwise it starts on entry and leaving the area is ignored. While
 * the component is disabled the list is null, so triggers are ignored.
 */
using ChaseGame;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StageEffectArea : MonoBehaviour, IStageEffectArea
{
    /// <summary>
    /// エフェクトの有効を切り替えるために使う
    /// </summary>
    public Int32 Id { get; set; }

    [SerializeField, Header("触れ続ける限り効果が発動するか")]
    public bool isContinueEffectInThis = true;
    [SerializeField, Header("演出するか")]
    public bool isPlayStagingEffect = true;
    [SerializeField,Header("効果中のモーション")]
    public GameConstants.GimmickMotionType motionType;
    [SerializeField, Header("エリアの効果設定")]
    public GameConstants.AreaEffectType effectType = GameConstants.AreaEffectType.AddPower;
    [SerializeField, Header("離れてからの効果持続時間")]
    [HideInInspector]
    public float effectDuration = 0f;
    [SerializeField, Header("効果量")]
    [HideInInspector]
    public float effectVal = 0f;
    [SerializeField, Header("効果量")]
    [HideInInspector]
    public Vector3 effectVectorValue = Vector3.zero;

    public bool IsPlayStagingEffect => this.isPlayStagingEffect;

    public GameConstants.GimmickMotionType GimmickMotionType => this.motionType;

    /// <summary>
    /// エリアの効果設定
    /// </summary>
    public GameConstants.AreaEffectType EffectType => this.effectType;

    /// <summary>
    /// 効果値ベクトル
    /// </summary>
    public Vector3 EffectValueVector => this.effectVectorValue;

    /// <summary>
    /// 効果値
    /// </summary>
    public float EffectVal => this.effectVal;

    /// <summary>
    /// オブジェクトのトランスフォーム
    /// </summary>
    public Transform Transform => this.transform;

    /// <summary>
    /// エリア内にいない際の効果時間
    /// </summary>
    public float EffectTime => this.effectDuration;

    /// <summary>
    /// エリアに進入時
    /// </summary>
    public Action<IStageEffectArea, Collider> OnTriggerEnterPlayer { get; set; }

    /// <summary>
    /// エリアから退出
    /// </summary>
    public Action<IStageEffectArea, Collider> OnTriggerExitPlayer { get; set; }

    /// <summary>
    /// Pairs of player collider and seconds left before its exit is reported; each collider appears
    /// at most once.
    /// </summary>
    List<(Collider,float)> durationList;
    List<int> removeIndexes;

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log(string.Format("{0} OTE {1} {2}", this.GetType(), other.name, other.tag));
        if (other.tag == "Player" && this.durationList != null)
        {
            Debug.Log(string.Format("{0} is Player", this.GetType()));
            // Re-entering while a countdown is pending first ends the old effect with an exit
            // event, which keeps enter and exit paired.
            var index = this.GetIndex(other);
            if (index >= 0)
            {
                this.durationList.RemoveAt(index);
                this.OnTriggerExitPlayer?.Invoke(this, other);
            }

            if (this.isContinueEffectInThis == false)
            {
                // In timed mode the countdown starts on entry, so the effect lasts effectDuration
                // even if the player stays inside.
                this.durationList.Add((other, this.effectDuration));
            }
            this.OnTriggerEnterPlayer?.Invoke(this, other);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (this.isContinueEffectInThis && this.durationList != null)
        {
            Debug.Log(string.Format("{0} OTE {1} {2}", this.GetType(), other.name, other.tag));
            if (other.tag == "Player")
            {
                Debug.Log(string.Format("{0} is Player", this.GetType()));

                this.durationList.FirstOrDefault(x => x.Item1 == other);
                var index = this.GetIndex(other);
                if (index >= 0)
                {
                    this.durationList.RemoveAt(index);
                }
                // Leaving restarts the countdown at the full effectDuration; with a duration of 0,
                // the exit is reported on the next server tick.
                this.durationList.Add((other, this.effectDuration));
            }
        }
    }

    private int GetIndex(Collider col)
    {
        for (var idx = 0; idx < this.durationList.Count; idx++)
        {
            if (this.durationList[idx].Item1 == col)
            {
                return idx;
            }
        }
        return -1;
    }

    private void OnEnable()
    {
        // Fresh lists are created on every enable, and entries from before a disable are dropped
        // without exit events.
        this.durationList = new List<(Collider, float)>();
        this.removeIndexes = new List<int>();
    }

    private void OnDisable()
    {
        this.durationList.Clear();
        this.durationList = null;
        this.removeIndexes.Clear();
        this.removeIndexes = null;
    }

    public void FixedUpdateOnServer()
    {
        if (this.durationList == null || this.removeIndexes == null || this.durationList.Count <= 0)
        {
            return;
        }

        for (var idx = 0; idx < this.durationList.Count; idx++)
        {
            // The list holds value tuples, so the element is copied, changed and written back.
            var value = this.durationList[idx];
            value.Item2 -= Time.deltaTime;
            this.durationList[idx] = value;
            if (this.durationList[idx].Item2 <= 0)
            {
                // Indexes are collected here and removed after the loop, so that removal during
                // iteration cannot skip entries.
                this.removeIndexes.Add(idx);
                this.OnTriggerExitPlayer?.Invoke(this, this.durationList[idx].Item1);
            }
        }

        if (this.removeIndexes.Count > 0)
        {
            // Removing in descending order keeps the remaining indexes valid: with expired entries
            // at 0 and 2, removing 2 first leaves index 0 unchanged.
            foreach (var removeIndex in this.removeIndexes.OrderByDescending(x => x))
            {
                this.durationList.RemoveAt(removeIndex);
            }
            this.removeIndexes.Clear();
        }
    }
}
