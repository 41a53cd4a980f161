/*
 * Signals a panel can raise; NO_SIGNAL is zero and SIGNAL_1 to SIGNAL_9 take values 5 to 13.
 */
namespace ChaseGame.Entry.PanelSelector
{
    public enum PanelSignal
    {
        NO_SIGNAL = 0,
        SIGNAL_OK,
        SIGNAL_NO,
        SIGNAL_COIN,
        SIGNAL_PASELI,
        SIGNAL_1,
        SIGNAL_2,
        SIGNAL_3,
        SIGNAL_4,
        SIGNAL_5,
        SIGNAL_6,
        SIGNAL_7,
        SIGNAL_8,
        SIGNAL_9
    }
}
