using System;
using UnityEngine;

namespace ChaseGame
{

    /// <summary>
    /// 一定時間経過後、かつ条件を満たすまで待つコルーチン用のYieldInstruction
    /// </summary>
    public class WaitWithCondition : CustomYieldInstruction
    {
        Func<bool> m_predicate;

        float m_duration;

        float m_startTime;

        /// <summary>
        /// 待ち終わったかどうか
        /// </summary>
        public override bool keepWaiting
        {
            // The wait lasts at least the full duration and then until the predicate holds,
            // so both conditions must be met, as the summary says.
            get
            {
                // Uses scaled Time.time, so a timeScale of 0 never lets the wait time out.
                if (Time.time - m_startTime < m_duration)
                {
                    return true;
                }

                // A null predicate counts as met, so only the time limit applies.
                return !(m_predicate?.Invoke() ?? true);
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="seconds">最低限待つ秒数</param>
        /// <param name="predicate">条件判定の関数</param>
        public WaitWithCondition(float seconds, Func<bool> predicate)
        {
            m_predicate = predicate;
            m_duration = seconds;
            m_startTime = Time.time;
        }

        /// <summary>
        /// Restarts the timer so the instance can be yielded again.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            m_startTime = Time.time;
        }
    }
}
