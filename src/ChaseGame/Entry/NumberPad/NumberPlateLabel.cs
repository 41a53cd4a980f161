/*
 * Keys of the entry number pad; LABEL_0 to LABEL_9 have values equal to their digit.
 */
namespace ChaseGame.Entry.NumberPad
{
    public enum NumberPlateLabel
    {
        LABEL_0,
        LABEL_1,
        LABEL_2,
        LABEL_3,
        LABEL_4,
        LABEL_5,
        LABEL_6,
        LABEL_7,
        LABEL_8,
        LABEL_9,
        LABEL_00,
        LABEL_CLEAR,
    }
}
