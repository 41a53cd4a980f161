/*
 * Scene component for one checkpoint. It records whether the point is taken and by which entry
 * number, drives the ChaseGame.CheckPoint visual mode and reports player contact. Check and Reset
 * change state only on a real transition and then raise OnChangeCheckPoint. ClientApply routes
 * server data to one of them.
 */
using ChaseGame;
using System;
using UnityEngine;

/// <summary>
/// チェックポイント
/// </summary>
public class CheckPointMlapi : MonoBehaviour, ICheckPoint
{
    public int CheckPointID => this.id;
    public int SetId { set => this.id = value; }
    /// <summary>
    /// Must be set through SetId before Start runs, because Start passes it to the visual
    /// component's Init.
    /// </summary>
    private int id = int.MinValue; // 識別用ID
    public Transform GetTransform => this.transform;

    private bool isChecked = false;
    public bool Checked => this.isChecked;

    private float m_fRate;
    public int Point {
        get
        {
            // The score rate is scaled by 10 and truncated; for example, a rate of 1.25 gives 12.
            m_fRate = cgCheckPoint.ScoreRate * 10f;
            return (int)m_fRate;
        }
    }
    int checker;
    public int CheckerEntryNumber => this.checker;

    ChaseGame.CheckPoint cgCheckPoint;

    public void ClientApply(bool isChecked, int checkerEntryNumber, bool isEnemy)
    {
        if (isChecked)
        {
            this.Check(checkerEntryNumber, isEnemy);
        }
        else
        {
            this.Reset(checkerEntryNumber);
        }
    }

    // 指定idのチェックポイントをチェック
    public void Check(int checkerEntryNumber, bool isEnemy)
    {
        if (this.isChecked == false)
        {
            // A point that is already checked keeps its first checker, so a new owner needs a
            // Reset first.
            this.checker = checkerEntryNumber;
            this.isChecked = true;
            if (isEnemy)
            {
                this.cgCheckPoint.SetMode(ChaseGame.CheckPoint.Mode.Red);
            }
            else
            {
                this.cgCheckPoint.SetMode(ChaseGame.CheckPoint.Mode.Blue);
            }

            this.OnChangeCheckPoint?.Invoke(this);
        }
    }

    // 指定idのチェックポイントをリセット
    public void Reset(int attackerEntryNumber)
    {
        if (this.isChecked)
        {
            // After a reset, the checker field holds the entry that cleared the point; the store
            // passes Int32.MinValue for a global clear.
            this.checker = attackerEntryNumber;
            this.isChecked = false;
            this.cgCheckPoint.SetMode(ChaseGame.CheckPoint.Mode.Neutral);
            this.OnChangeCheckPoint?.Invoke(this);
        }
    }

    public Action<ICheckPoint, Collider> OnTriggerEnteredPlayer { get; set; }
    public Action<ICheckPoint> OnChangeCheckPoint { get; set; }


    private void OnTriggerEnter(Collider other)
    {
        Debug.Log(string.Format("OTE:cId{0} {1} {2}", this.id, other.name, other.tag));
        if (other.tag == "Player")
        {
            Debug.Log("OTE is Player");
            this.OnTriggerEnteredPlayer?.Invoke(this, other);
        }
    }

    void Start()
    {
        this.cgCheckPoint = GetComponent<ChaseGame.CheckPoint>();
        this.cgCheckPoint.Init(this.id);
    }

    private void OnDestroy()
    {
        this.OnTriggerEnteredPlayer = null;
        this.OnChangeCheckPoint = null;
    }
}
