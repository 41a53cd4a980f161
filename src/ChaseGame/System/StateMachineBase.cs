/*
 * A generic state machine component. Subclasses fill m_stateList with State objects keyed by an
 * enum and switch between them through ChangeState. ChangeState calls Exit on the old state,
 * records the previous and current keys, then calls Enter on the new one. Update forwards to
 * Execute on the active state each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.System
{
    public class State<T>
    {
        protected T m_stateMachine;
        /// <summary>
        /// Set from Time.time in Enter. Subclass overrides of Enter must call the base method to
        /// keep it.
        /// </summary>
        protected float m_stateStartTime = 0.0f;

        public State(T stateMachine)
        {
            m_stateMachine = stateMachine;
        }

        public virtual void Enter()
        {
            m_stateStartTime = Time.time;
        }

        public virtual void Execute()
        {

        }

        public virtual void Exit()
        {

        }
    }

    public abstract class StateMachineBase<T, TEnum> : MonoBehaviour
        where T : class
        where TEnum : IConvertible
    {
        public TEnum PrevState { get; private set; }
        public TEnum CurrentState { get; private set; }
        public int StateChangeCount { get; private set; }

        protected Dictionary<TEnum, State<T>> m_stateList;

        protected State<T> m_state;

        /// <summary>
        /// m_stateList must be filled before this is called. An unknown key is logged and ignored,
        /// with no Exit. On the first change PrevState becomes default(TEnum).
        /// </summary>
        public virtual void ChangeState(TEnum state)
        {
            if (!m_stateList.ContainsKey(state))
            {
                Debug.LogWarning("State not exists " + state);
                return;
            }

            if (m_state != null)
            {
                m_state.Exit();
            }

            PrevState = CurrentState;
            CurrentState = state;
            ++StateChangeCount;

            m_state = m_stateList[state];
            m_state.Enter();
        }

        /// <summary>
        /// Compares State instances, so two keys that map to the same State object both report
        /// true.
        /// </summary>
        public virtual bool IsCurrentState(TEnum state)
        {
            return m_stateList.ContainsKey(state) && m_state == m_stateList[state];
        }

        protected virtual void Update()
        {
            if (m_state != null)
            {
                m_state.Execute();
            }
        }

    }
}
