/*
 * Shows a TimerSystem's whole-number value through a SpriteNumberRenderer every frame and, while
 * sound is switched on, plays a count sound each time that value changes and is at or below 5. All
 * updates are skipped while the timer's target time is at or above the 999 sentinel; both
 * references can come from serialized fields or the setters.
 */
using UnityEngine;

namespace ChaseGame.Timer
{
    public class TimerObject : MonoBehaviour
    {
        private const string c_sfxCountName = "SFX_SYS_COUNT1";

        [SerializeField]
        private TimerSystem m_timerSystem; // タイマーシステム
        [SerializeField]
        private SpriteNumberRenderer m_spriteNumber; // 数字描画用

        private bool m_soundSfx;

        private int m_nextSoundTime;
        private int m_lastCountTime;

        public void SetSpriteNumberRenderer(SpriteNumberRenderer renderer)
        {
            m_spriteNumber = renderer;
        }

        public void SetTimerSystem(TimerSystem timerSystem)
        {
            m_timerSystem = timerSystem;
        }

        public TimerSystem GetTimerSystem()
        {
            return m_timerSystem;
        }

        public void StopCountSfx()
        {
            m_soundSfx = false;
        }

        public void PlayCountSfx()
        {
            m_soundSfx = true;
        }

        /// <summary>
        /// Sentinel: Awake displays it at start, and Update does nothing while TargetTime is at or
        /// above it.
        /// </summary>
        public const int dontDisplayUpdate = 999; // 確実に到達しない数値にして更新を停める
        // Use this for initialization
        void Awake()
        {
            // m_spriteNumber has to be assigned through the serialized field by the time Awake
            // runs.
            m_spriteNumber.Number = dontDisplayUpdate;
            m_nextSoundTime = 5;
            m_lastCountTime = 0;
            m_soundSfx = false;
        }

        // Update is called once per frame
        void Update()
        {
            if (m_timerSystem != null &&
                m_spriteNumber != null&&
                m_timerSystem.TargetTime < dontDisplayUpdate)
            {
                m_spriteNumber.Number = m_timerSystem.NowInt;

                // Sounds once per change of the integer value at or below 5: 6 to 5 plays, further
                // frames at 5 stay silent, 5 to 4 plays again.
                if (m_soundSfx && m_nextSoundTime >= m_timerSystem.NowInt && m_lastCountTime != m_timerSystem.NowInt)
                {
                    UJKAudio.PlaySfx(c_sfxCountName);
                }
                // Recorded whether or not sound is on, so calling PlayCountSfx mid-second waits
                // for the next change before sounding.
                m_lastCountTime = m_timerSystem.NowInt;
            }
        }
    }
}
