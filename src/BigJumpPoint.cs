/*
 * Jump pad gimmick built on the reuse base: it allows m_useCountMax uses and then calls Used, so
 * the base cooldown or a role change rearms it. Server code drives it through MlapiUse and
 * ServerFixedUpdate, while clients receive the usable flag through ClientApply. Every path ends in
 * setEnable, which switches the loop effect and model animation and raises OnChangeEnable only
 * when the state actually flips. Player contact while enabled only plays the jump effect and
 * notifies listeners. Consuming a use goes through MlapiUse, as BigJumpPointStore.ServerCheck
 * does.
 */
using System;
using UnityEngine;

public class BigJumpPoint : AReuseGimmick, IBigJumpPoint
{
    [SerializeField] private AReuseGimmick.ReuseSetting FReuseSetting;
    public override ReuseSetting Setting => this.FReuseSetting;
    [SerializeField] private float FReuseTime;
    public override float ReuseTime => this.FReuseTime;

    public event Action<IBigJumpPoint, Collider> OnTriggerEnteredPlayer;

    private int useCount;
    [SerializeField] private int m_useCountMax = 1;
    private ParticleSystem m_loopEffect;
    private ParticleSystem m_jumpEffect;
    private int m_useCount;
    private bool m_enable;
    public event Action<bool> OnChangeEnable;
    private Animator m_modelAnimator;

    /// <summary>
    /// Usable only when the base cooldown is over and fewer than m_useCountMax uses have been
    /// counted; with the default max of 1, a single use closes the pad.
    /// </summary>
    private bool canUse => this.CanUse && this.useCount < this.m_useCountMax;

    private void Start()
    {
        this.m_loopEffect = this.transform.Find("ef_wind_loop").GetComponent<ParticleSystem>();
        this.m_jumpEffect = this.transform.Find("ef_wind_act").GetComponent<ParticleSystem>();
        this.m_modelAnimator = this.transform.Find("MdlCmnJumpPoint").GetComponent<Animator>();
        // m_enable starts false, so this first call always plays the ON animation and starts the
        // loop effect.
        this.setUsable();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Player") { return; }
        if (this.m_enable == false) { return; }
        this.m_jumpEffect.Play();
        CallbackUtil.InvokeSafety(this.OnTriggerEnteredPlayer, this, other);
    }

    private void setEnable(bool enable)
    {
        if (this.m_enable != enable)
        {
            if (enable)
            {
                this.m_modelAnimator.SetTrigger("ON");
                this.m_loopEffect.Play();
            }
            else
            {
                this.m_loopEffect.Stop();
                this.m_modelAnimator.SetTrigger("OFF");
            }
            this.m_enable = enable;
            this.OnChangeEnable?.Invoke(this.m_enable);
        }
    }

    private void setUsable()
    {
        this.setEnable(true);
        this.m_useCount = this.m_useCountMax;
    }
    private void setUnusable()
    {
        this.setEnable(false);
    }
    private bool isUsable() { return (0 < this.m_useCount); }

    public bool MlapiCanUse()
    {
        return this.canUse;
    }
    public void MlapiUse()
    {
        if(this.MlapiCanUse())
        {
            // Example with a max of 2: the first use makes useCount 1 and the pad stays usable.
            // The second makes it 2, so Used is called, and its callback later zeroes the count
            // and re-enables the pad.
            this.useCount++;
            if (this.MlapiCanUse() == false)
            {
                this.Used(() => { Debug.Log(string.Format("{0} used.", this.GetType()));
                    this.useCount = 0;
                    this.setEnable(this.MlapiCanUse());
                });
            }
        }
        this.setEnable(this.MlapiCanUse());
    }

    public void ServerFixedUpdate()
    {
        base.TimeUpdated(Time.fixedDeltaTime);
        this.setEnable(this.MlapiCanUse());
    }
    public void RoleChange()
    {
        base.RoleChanged();
    }

    public override void ClientApply(bool canUse)
    {
        base.ClientApply(canUse);
        this.setEnable(this.MlapiCanUse());
    }

    private void OnDestroy()
    {
        this.OnTriggerEnteredPlayer = null;
    }

    public Transform Transform => this.transform;
}
