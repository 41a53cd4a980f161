/*
 * Serializable data for single-part LED waves: a ScriptableObject holding, per part, a list of
 * wave steps, each an LedAnimation type with two integer parameters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.System
{
    public class LEDSinglePartsWavePattern : ScriptableObject
    {
        public const int c_errorIndex = -1;
        public List<PartsWaves> parts = null;
    }

    [global::System.Serializable]
    public class PartsWaves
    {
        public PartsWaves()
        {
            partsWaves = new List<PartsWaveDataParam>();
        }
        public List<PartsWaveDataParam> partsWaves;
    }
    [global::System.Serializable]
    public class PartsWaveDataParam
    {
        /// <summary>
        /// A new step defaults to WaveToLeft with both parameters set to 1.
        /// </summary>
        public PartsWaveDataParam()
        {
            animationType = LedAnimation.WaveToLeft;
            param1 = 1;
            param2 = 1;
        }
        public LedAnimation animationType;
        public int param1;
        public int param2;

    }
}
