/*
 * Tracks the press state of on-screen buttons, one EventTrigger per KeyKind, for TestModeInput to
 * read. Pointer down and up callbacks set or clear bit 0 of each key's status. UpdateStatus,
 * called once per frame, shifts that bit into a history where bit 1 is this frame and bit 2 the
 * previous one, and IsPress, IsTrigger and IsRelease read those two bits. SetEnablePattern chooses
 * which buttons are shown and resets all status.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace TestModeSkeleton
{
    // テスト用入力パッド
    public class TestModeKeyPad : MonoBehaviour
    {
        /// <summary>
        /// Used as an index into m_EventTriggers, so this order must match the order of the list in
        /// the Inspector.
        /// </summary>
        public enum KeyKind
        {
            Up,
            Down,
            Left,
            Right,
            Ok,
            Tenkey0,
            Tenkey1,
            Tenkey2,
            Tenkey3,
            Tenkey4,
            Tenkey5,
            Tenkey6,
            Tenkey7,
            Tenkey8,
            Tenkey9,
            Tenkey00,
            TenkeyClear,
        }

        /// <summary>
        /// O selects the Ok button and T switches on all twelve tenkey buttons together; the named
        /// combinations are OR-ed sets of the single flags.
        /// </summary>
        [Flags]
        public enum PatternFlags
        {
            None = 0,
            U = 1,
            D = 2,
            L = 4,
            R = 8,
            O = 16,
            T = 32,

            OT = O | T,
            UD = U | D,
            LR = L | R,
            UDLR = U | D | L | R,
            UDO = U | D | O,
            LRO = L | R | O,
            UDLRO = U | D | L | R | O,
            UDT = U | D | T,
            LRT = L | R | T,
            UDLRT = U | D | L | R | T,
            UDOT = U | D | O | T,
            LROT = L | R | O | T,
            UDLROT = U | D | L | R | O | T,
        }

        [Tooltip("KeyKindの順番で登録すること！")]
        [SerializeField]
        private List<EventTrigger> m_EventTriggers;

        /// <summary>
        /// Per-key bit history: bit 0 is the live pointer state, and after UpdateStatus bits 1 and
        /// 2 hold the current and previous frame. Keys are added in Start, so queries made before
        /// then return false.
        /// </summary>
        private Dictionary<KeyKind, int> m_BtnStatus = new Dictionary<KeyKind, int>();

        public bool IsPress(KeyKind kind)
        {
            if (!m_BtnStatus.ContainsKey(kind))
            {
                return false;
            }
            return (m_BtnStatus[kind] & 2) != 0;
        }

        public bool IsTrigger(KeyKind kind)
        {
            if (!m_BtnStatus.ContainsKey(kind))
            {
                return false;
            }
            // Bits 2..1 equal to 01 mean down now and up last frame. Example: a press sets 0b1,
            // UpdateStatus turns it into 0b11, which matches; the next update gives 0b111, which
            // no longer does.
            return (m_BtnStatus[kind] & 0b110) == 0b10;
        }

        public bool IsRelease(KeyKind kind)
        {
            if (!m_BtnStatus.ContainsKey(kind))
            {
                return false;
            }
            // Bits 2..1 equal to 10 mean up now and down last frame. Example: 0b110 after a
            // release becomes 0b1100 on the next update, which matches.
            return (m_BtnStatus[kind] & 0b110) == 0b100;
        }

        public void SetEnablePattern(PatternFlags pattern)
        {
            foreach (KeyKind value in Enum.GetValues(typeof(KeyKind)))
            {
                if (m_BtnStatus.ContainsKey(value))
                {
                    // Zeroing the history stops any key from reporting a press or release right
                    // after the pattern changes.
                    m_BtnStatus[value] &= 0;
                }
                // Every button is hidden first, so only the flags present in pattern end up
                // visible.
                m_EventTriggers[(int)value].gameObject.SetActive(false);
            }
            Action<KeyKind> setUp = k => {OnKeyChanged(k); };

            if (pattern.HasFlag(PatternFlags.U))
            {
                setUp(KeyKind.Up);
            }
            if (pattern.HasFlag(PatternFlags.D))
            {
                setUp(KeyKind.Down);
            }
            if (pattern.HasFlag(PatternFlags.L))
            {
                setUp(KeyKind.Left);
            }
            if (pattern.HasFlag(PatternFlags.R))
            {
                setUp(KeyKind.Right);
            }
            if (pattern.HasFlag(PatternFlags.O))
            {
                setUp(KeyKind.Ok);
            }
            if (pattern.HasFlag(PatternFlags.T))
            {
                List<KeyKind> keys = new List<KeyKind>
                {
                    KeyKind.Tenkey0,
                    KeyKind.Tenkey1,
                    KeyKind.Tenkey2,
                    KeyKind.Tenkey3,
                    KeyKind.Tenkey4,
                    KeyKind.Tenkey5,
                    KeyKind.Tenkey6,
                    KeyKind.Tenkey7,
                    KeyKind.Tenkey8,
                    KeyKind.Tenkey9,
                    KeyKind.Tenkey00,
                    KeyKind.TenkeyClear,
                };
                keys.ForEach(k => {OnKeyChanged(k); });
            }
        }

        public void UpdateStatus()
        {
            // Guards against calls that arrive before Start has filled the dictionary; the loop
            // below indexes every KeyKind directly.
            if (m_BtnStatus.Count == 0)
            {
                return;
            }
            foreach (KeyKind i in Enum.GetValues(typeof(KeyKind)))
            {
                // Shifts the history left and copies the live bit 0 back in, so bit 1 becomes the
                // current state and bit 2 the state from the previous call.
                m_BtnStatus[i] = m_BtnStatus[i] << 1 | m_BtnStatus[i] & 0b1;
            }
        }

        /// <summary>
        /// キーを表示状態にする処理
        /// </summary>
        private void OnKeyChanged(KeyKind k)
        {
            m_EventTriggers[(int)k].gameObject.SetActive(true);
        }

        private void Start()
        {
            void Setup(EventTrigger et, KeyKind kind)
            {
                //ボタンを押し下げた時の処理を登録する
                var entryPointerDown = new EventTrigger.Entry();
                entryPointerDown.eventID = EventTriggerType.PointerDown;
                // Only the live bit is set here; IsTrigger and IsPress see the press after the
                // next UpdateStatus.
                entryPointerDown.callback.AddListener((data) => { m_BtnStatus[kind] |= 0b01; });
                et.triggers.Add(entryPointerDown);

                //ボタンを押し上げた時の処理を登録する
                var entryPointerUp = new EventTrigger.Entry();
                entryPointerUp.eventID = EventTriggerType.PointerUp;
                entryPointerUp.callback.AddListener((data) => { m_BtnStatus[kind] &= (~0b01); });
                et.triggers.Add(entryPointerUp);
            }

            //EventTriggerの登録
            foreach (KeyKind kind in Enum.GetValues(typeof(KeyKind)))
            {
                m_BtnStatus.Add(kind, 0);
                Setup(m_EventTriggers[(int)kind], kind);
            }

            //初期値は全非表示
            SetEnablePattern(PatternFlags.None);
        }

        private void OnDestroy()
        {
            // Clears every entry on each trigger, not only the two added in Start.
            m_EventTriggers.ForEach(et => et.triggers.Clear());
        }
    }
}
