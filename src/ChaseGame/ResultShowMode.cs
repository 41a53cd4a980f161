/*
 * How results are shown: the normal screen or an extended detail mode.
 */
namespace ChaseGame
{
    public enum ResultShowMode
    {
        Normal = 0,
        Detail = 1,     // 演出拡張用
    }
}
