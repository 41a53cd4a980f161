/*
 * Side-panel bar of 49 LEDs; allocates both 3-byte-per-LED buffers before Init and reports
 * TapeLED_SidePanel as its output.
 */
using UnityEngine;

namespace ChaseGame.System
{
    public class TapeLedBarSidePanel : TapeLedBarBase
    {
        protected override ByteArrayOutputType OutPutType { get; } = ByteArrayOutputType.TapeLED_SidePanel;

        public TapeLedBarSidePanel()
        {
            m_preColors = new byte[3 * 49];
            m_colors = new byte[3 * 49];
            Init();
        }
    }
}
