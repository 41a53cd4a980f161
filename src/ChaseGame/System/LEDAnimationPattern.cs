/*
 * Serializable data for an LED animation asset. It is a ScriptableObject holding named wave
 * entries, each with loop, speed and interval settings and a list of per-index colors with frame
 * waits.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.System
{
    public class LEDAnimationPattern : ScriptableObject
    {
        public const int c_errorIndex = -1;

        public List<WaveAnimationDataParam> parts = null;
    }

    [global::System.Serializable]
    public class WaveAnimationDataParam
    {
        /// <summary>
        /// Defaults for a newly built entry: looping, speed 1.0, a 10-frame interval and an empty
        /// pattern list.
        /// </summary>
        public WaveAnimationDataParam()
        {
            pattern = new List<WavePatternDataParam>();
            alreadySpawn = 0;
            isLoop = true;
            playSpeed = 1.0f;
            intervalFrame = 10;
        }
        public string name;
        public int alreadySpawn;
        public bool isLoop;
        public float playSpeed;
        public int intervalFrame;
        public List<WavePatternDataParam> pattern;

        public void SetName(string setname) { name = setname; }
    }

    [global::System.Serializable]
    public class WavePatternDataParam
    {
        /// <summary>
        /// A new step starts at index 0 with a fully transparent black color and no wait.
        /// </summary>
        public WavePatternDataParam()
        {
            index = 0;
            color = new Color32(0, 0, 0, 0);
            waitFrame = 0;
        }
        public int index;
        public Color32 color;
        public int waitFrame;
    }

}
