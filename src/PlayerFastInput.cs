/*
 * Buffers timestamped button-held events so that a press made a little before an action can still
 * count when the action is checked. Update records entries for the listed keys, IsKeyExists looks
 * for a recent one, and Clear empties the buffer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerFastInput : UnityEngine.Object
{
    public enum Key
    {
        Jump,
        Sliding,
        Action,
    }

    /// <summary>
    /// Each call adds an entry for each listed key that is held. Entries stay in the buffer until
    /// Clear.
    /// </summary>
    public void Update(IChaseBattleInput input, DateTime now, Key[] keyList)
    {
        HashSet<Key> prevKeys = new HashSet<Key>();

        foreach (Key key in keyList)
        {
            // A key listed twice throws, after the entries for the earlier keys have already been
            // added.
            if (prevKeys.Contains(key)) throw new ArgumentException();

            switch (key)
            {
                case Key.Jump    : if(input.IsJumpButtonOn())    { m_Buffer.Add(new Buffer(key, now)); } break;
                case Key.Sliding : if(input.IsSlideButtonOn())   { m_Buffer.Add(new Buffer(key, now)); } break;
                case Key.Action  : if(input.IsActionButtonOn())  { m_Buffer.Add(new Buffer(key, now)); } break;
                default: throw new ArgumentException();
            }

            prevKeys.Add(key);
        }
    }

    public void Clear()
    {
        m_Buffer.Clear();
    }

    public bool IsKeyExists(Key key, DateTime now)
    {
        const double ENABLE_MS = 150f; //input速度由来の最小値。変えないで....お願い

        double elapsed = 0f;

        Buffer b = null;

        foreach (Buffer i in m_Buffer)
        {
            if (i.key == key)
            {
                TimeSpan span = now - i.timestamp;

                // Of the entries younger than 150 ms, the oldest one is chosen. An entry stamped
                // exactly at now has a span of 0, fails the greater-than test and is not counted.
                if (span.TotalMilliseconds < ENABLE_MS && span.TotalMilliseconds > elapsed)
                {
                    elapsed = span.TotalMilliseconds;
                    b = i;
                }
            }
        }

        // For example, entries 40 ms and 120 ms old give true and log 120. A single entry 200 ms
        // old gives false.
        if (b != null && b.key == key)
        {
            Debug.Log(string.Format("fast key on {0} span:{1} ", key, elapsed));
            return true;
        }

        return false;
    }

    public class Buffer
    {
        public Key key;
        public DateTime timestamp;

        public Buffer(Key key, DateTime timestamp)
        {
            this.key = key;
            this.timestamp = timestamp;
        }
    }

    private List<Buffer> m_Buffer = new List<Buffer>();
}
