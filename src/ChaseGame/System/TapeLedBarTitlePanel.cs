/*
 * Title-panel bar of 48 LEDs with buffers allocated before Init; OutPutType has no initializer, so
 * it returns the enum's default value.
 */
using UnityEngine;

namespace ChaseGame.System
{
    public class TapeLedBarTitlePanel : TapeLedBarBase
    {
        protected override ByteArrayOutputType OutPutType { get; }
        public TapeLedBarTitlePanel()
        {
            m_preColors = new byte[3 * 48];
            m_colors = new byte[3 * 48];
            Init();
        }
    }
}
