/*
 * Serializable data for composite LED waves. Each named wave draws a color, combined with a
 * TapeLedBase.SetType, onto a sequence of part patterns selected by output type and index, with
 * timing between parts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.System
{
    public class LEDWavePattern : ScriptableObject
    {
        public const int c_errorIndex = -1;

        public List<WaveDataParam> pattern = null;
    }

    [global::System.Serializable]
    public class WaveDataParam
    {
        /// <summary>
        /// A new wave defaults to opaque white drawn with SetType.Or and has no part entries.
        /// </summary>
        public WaveDataParam()
        {
            wavesIndex = new List<PartsWaveIndex>();

            color = new Color32(255, 255, 255, 255);
            param1 = 0;
            param2 = 0;
            drawType = TapeLedBase.SetType.Or;
        }
        public string waveName;
        public List<PartsWaveIndex> wavesIndex;
        public Color32 color;
        public TapeLedBase.SetType drawType;
        public int param1;
        public int param2;
    }

    [global::System.Serializable]
    public class PartsWaveIndex
    {
        /// <summary>
        /// A new entry targets TapeLED_TitlePanel, pattern 0, and waits 1.0 before the next part.
        /// </summary>
        public PartsWaveIndex()
        {
            typeIndex = ByteArrayOutputType.TapeLED_TitlePanel;
            index = 0;
            waitNext = 1.0f;
            isWaitArrive = true;
        }
        public ByteArrayOutputType typeIndex; //固有情報
        public int index; //使用パターン
        public float waitNext; //前のパターンが描画してから次のパターンが出現するまでの時間
        public bool isWaitArrive; //waitNextを待つかどうか
    }
}
