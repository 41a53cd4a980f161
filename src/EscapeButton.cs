/*
 * Drives an escape gate through its Animator and reports gate and player events. SetEnable,
 * OnBattleStart and OnReset set animator triggers. State machine behaviours on the animator call
 * back on close or open, and those callbacks toggle the no-intrusion collider and raise
 * OnGateClose or OnGateOpen. A collision with a Player-tagged collider is forwarded through
 * OnTriggerEnteredPlayer only while escape is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

/// <summary>脱出ボタン</summary>
/// <remarks>脱出ゲートを開閉させるだけの機能。脱出・ギミック発動処理はStoreが行う</remarks>
public class EscapeButton : MonoBehaviour, IEscapeButton
{
    public event Action OnGateClose;
    public event Action OnGateOpen;


    [SerializeField]
    Collider m_NoIntrusionCollider; //奪胚進入禁止コライダー

    [SerializeField]
    Animator m_GateAnimator; //開閉ゲートアニメーター


    EscapeGateAnimBehaviour[] closeAnimBehaviour;
    EscapeGateAnimOpenBehaviour openAnimBehaviour;

    bool _escapePossible;
    public bool Enabled { get { return _escapePossible; } }

    void Awake ( ) {
    }

    void OnEnable ( ) {
        // Handlers subscribed here are removed in OnDisable, so toggling the component does not
        // add duplicate handlers to the behaviours.
        closeAnimBehaviour = m_GateAnimator.GetBehaviours<EscapeGateAnimBehaviour>();
        foreach ( var behaviour in closeAnimBehaviour )
        {
            behaviour.OnClose = behaviour.OnClose + gateClosed;
        }
        // GetBehaviour returns a single open behaviour, and the next line expects one to exist on
        // the animator.
        openAnimBehaviour = m_GateAnimator.GetBehaviour<EscapeGateAnimOpenBehaviour>();
        openAnimBehaviour.OnOpen = openAnimBehaviour.OnOpen + gateOpened;
    }

    void OnDisable ( ) {
        if ( closeAnimBehaviour != null )
        {
            foreach ( var behaviour in closeAnimBehaviour )
            {
                behaviour.OnClose = behaviour.OnClose - gateClosed;
            }
            closeAnimBehaviour = null;
        }
        if ( openAnimBehaviour != null )
        {
            openAnimBehaviour.OnOpen = openAnimBehaviour.OnOpen - gateOpened;
            openAnimBehaviour = null;
        }
    }


    void gateClosed ( ) {
        // When the gate closes, the no-intrusion collider is switched on before OnGateClose
        // listeners run.
        m_NoIntrusionCollider.enabled = true;
        CallbackUtil.InvokeSafety(OnGateClose);
    }

    void gateOpened ( ) {
        m_NoIntrusionCollider.enabled = false;
        CallbackUtil.InvokeSafety(OnGateOpen);
    }

    public void OnCollisionEnter ( Collision col ) {
        if ( col.collider.tag != "Player" )
        { return; }
        if ( !_escapePossible )
        { return; }
        OnTriggerEnteredPlayer?.Invoke(this, col.collider);
    }
    #region IEscapeButton

    public Action<IEscapeButton, Collider> OnTriggerEnteredPlayer { get; set; }

    public void SetEnable ( bool enable ) {
        Debug.Log(string.Format("{0} SetEnable:{1}->{2}", GetType(), _escapePossible, enable));
        // Repeating the current value does nothing, so triggers are set only on a real change. The
        // opposite trigger is reset first so that a pending one cannot fire afterwards.
        if ( _escapePossible != enable )
        {
            if ( enable )
            {
                m_GateAnimator.ResetTrigger("close");
                m_GateAnimator.SetTrigger("open");
            }
            else
            {
                m_GateAnimator.ResetTrigger("open");
                m_GateAnimator.SetTrigger("close");
            }
            _escapePossible = enable;
        }
    }

    public void OnBattleStart() {
        m_GateAnimator.SetTrigger("IN");
    }

    public void OnReset() {
        // Clears any pending IN and open triggers and requests close, without changing
        // _escapePossible.
        m_GateAnimator.ResetTrigger("IN");
        m_GateAnimator.ResetTrigger("open");
        m_GateAnimator.SetTrigger("close");
    }

    #endregion

    public Transform Transform { get { return transform; } }
}
