using System;
using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// Receives the animation events of a player model's Animator (same object) and hands them on:
    /// the attack collider window, the attack effect to play and the skill activation frame.
    /// </summary>
    public class PlayerCharaAnimEvent : MonoBehaviour
    {
        public enum Status
        {
            Start,
            End,
        }

        public event Action<Status> attackColliderEvent;
        public event Action<string> attackEffect;
        public event Action skillEvent;

        // Animation event: the attack collider turns on.
        public void AttackColliderStart() { attackColliderEvent?.Invoke(Status.Start); }

        // Animation event: the attack collider turns off.
        public void AttackColliderEnd() { attackColliderEvent?.Invoke(Status.End); }

        // Animation event: plays the named attack effect.
        public void AttackEffect(string name) { attackEffect?.Invoke(name); }

        // Animation event: the skill takes effect.
        public void SkillActivate() { skillEvent?.Invoke(); }

        // Ends what the events started (an open attack window) when the model's state is reset. The listeners stay:
        // ChasePlayer registers them once at Setup and calls this on every role change and reset.
        public void ClearEvent()
        {
            attackColliderEvent?.Invoke(Status.End);
        }
    }
}
