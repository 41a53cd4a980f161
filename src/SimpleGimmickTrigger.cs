/*
 * Shutter gimmick built on AReuseGimmick. The server closes it through ServerClose and checks
 * ServerIsClosed, while clients mirror the server's state through ClientClose. Closing marks the
 * gimmick used when it is usable and sets the Animator's closed bool. Opening only clears that
 * bool. FixedUpdate passes the fixed time step to the base class on each physics tick.
 */
using UnityEngine;

public class SimpleGimmickTrigger : AReuseGimmick
{
    public int Id { get; set; } = int.MinValue;

    /// <summary>
    /// AnimatorのSTATE
    /// </summary>
    [SerializeField] private Animator m_animator;

    /// <summary>
    /// 未使用時に開いていれば閉じる
    /// </summary>
    private const string closeParameter = "closed";

    [SerializeField] private ReuseSetting FReuseSetting;
    public override AReuseGimmick.ReuseSetting Setting
    {
        get
        {
            return FReuseSetting;
        }
    }

   [SerializeField] private float FReuseTime;

    /// <summary>
    /// 閉じて戻るまでの時間
    /// </summary>
    /// <value></value>
    public override float ReuseTime
    {
        get
        {
            return FReuseTime;
        }
    }

    void Awake()
    {
    }

    private void FixedUpdate()
    {
        // ReuseTimeの更新を後退
        TimeUpdated(Time.fixedDeltaTime);
    }

    /// <summary>
    /// サーバー側だけ    ロールチェンジでシャッターが閉まっていたら開ける。ゲーム開始時も
    /// </summary>
    /// <returns></returns>
    public bool ServerIsClosed()
    {
        // Closed here means the base class reports that the gimmick cannot be used.
        return !CanUse;
    }

    /// <summary>
    /// サーバー側だけ
    /// 衝撃でシャッターを閉める
    /// </summary>
    public void ServerClose()
    {
        forceClose();
    }

    /// <summary>
    /// クライアント側の状態をサーバーからの結果と合わせる。
    /// </summary>
    /// <param name="closed"></param>
    public void ClientClose(bool closed)
    {
        if (closed)
        {
            forceClose();
        }
        else
        {
            forceOpen();
        }
    }

    private void forceClose()
    {
        // Only a usable gimmick is marked used. The callback passed to Used reopens the animator,
        // and AReuseGimmick decides when it runs.
        if (CanUse)
        {
            Used(
                () => // 閉じる必要がある時 事前にOpen
                {
                    Debug.Log($"{GetType()} shutter can use");
                    forceOpen();
                }
            );
        }
        // The closed bool is set even when the gimmick is already used, so repeated close calls
        // keep the shutter shut.
        m_animator.SetBool(closeParameter, true);
    }

    private void forceOpen()
    {
        m_animator.SetBool(closeParameter, false);
    }

    public void RoleChange()
    {
        RoleChanged();
    }
}
