/*
 * Keeps, per signal value, a list of callbacks that other components register with Subscribe, and
 * EventInvoke runs a signal's callbacks in the order they were added. The dictionary exists only
 * between Awake and OnDestroy, so subscribing outside that window throws. ReleaseAll drops every
 * subscription at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ChaseGame
{
    /// <summary>
    /// アニメーション側の条件と連動する処理
    /// </summary>
    public class AnimationEventManager : MonoBehaviour
    {
        public enum AnimationSignal
        {
            SIGNAL_1 = 0,
            SIGNAL_2 = 1,
            SIGNAL_3 = 2,
            SIGNAL_4 = 3,
            SIGNAL_5 = 4,
        }
        private Dictionary<AnimationSignal, List<UnityAction>> m_ActionDic;

        public void Awake()
        {
            m_ActionDic = new Dictionary<AnimationSignal, List<UnityAction>>();
        }

        private void OnDestroy()
        {
            m_ActionDic = null;
        }

        private void EventInvoke(AnimationSignal signal)
        {
            // A signal that never had a subscriber has no key, so the indexer throws
            // KeyNotFoundException instead of doing nothing.
            for (int i = 0; i < m_ActionDic[signal].Count; ++i)
            {
                m_ActionDic[signal][i].Invoke();
            }
        }

        public void Subscribe(AnimationSignal signal, UnityAction action)
        {
            if (m_ActionDic.ContainsKey(signal) == false)
            {
                m_ActionDic.Add(signal, new List<UnityAction>());
            }
            m_ActionDic[signal].Add(action);
        }

        public void ReleaseAll()
        {
            m_ActionDic = new Dictionary<AnimationSignal, List<UnityAction>>();
        }
    }
}
