/*
 * Base behaviour for stage gimmicks that become unusable after use and are rearmed later, either
 * by elapsed server time or by a role change. Used sets the used flag and keeps one callback.
 * TimeUpdated or RoleChanged then clears the flag and fires that callback once. ClientApply only
 * mirrors the server's flag and fires nothing.
 */
using System;
using UnityEngine;

public abstract class AReuseGimmick : MonoBehaviour
{
    public enum ReuseSetting
    {
        ByTime,
        ByRoleChange,
    }

    public abstract ReuseSetting Setting { get; }
    /// <summary>
    /// Defaults to 0, so a ByTime subclass without an override is rearmed on the first TimeUpdated
    /// after use.
    /// </summary>
    public virtual float ReuseTime { get; }

    bool isUsed;
    float reuseTimer;
    Action callbackReused;

    /// <summary>
    /// チェイス、アンセムチェンジ
    /// </summary>
    public virtual void RoleChanged()
    {
        if (this.isUsed)
        {
            // This path ignores Setting, so ByTime gimmicks are also rearmed early by a role
            // change.
            this.isUsed = false;
            this.callbackReused?.Invoke();
            this.callbackReused = null;
        }
    }

    /// <summary>
    /// Server上でTimeが変化していく間、一定間隔でReuseTimeが来たら呼ばれます
    /// </summary>
    /// <param name="dTime"></param>
    public virtual void TimeUpdated(float dTime)
    {
        if (this.Setting == ReuseSetting.ByRoleChange)
        {
            return;
        }

        if (this.isUsed)
        {
            this.reuseTimer += dTime;
            if (this.ReuseTime <= this.reuseTimer)
            {
                this.isUsed = false;
                this.callbackReused?.Invoke();
                this.callbackReused = null;
            }
        }
    }

    /// <summary>
    /// 使用された瞬間
    /// </summary>
    public virtual void Used(Action reused)
    {
        this.isUsed = true;
        this.callbackReused = reused;
        this.reuseTimer = 0;
    }

    /// <summary>
    /// Server側から送られてきたステータスをClientに反映する
    /// </summary>
    public virtual void ClientApply(bool canUse)
    {
        this.isUsed = !canUse;
    }

    /// <summary>
    /// 使用可能かどうか
    /// </summary>
    public bool CanUse => !this.isUsed;
}
