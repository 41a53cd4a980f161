/*
 * How an emote plays: it stops at its end or it loops.
 */
namespace ChaseGame
{
    public enum EmotePlayType
    {
        End = 0,
        Loop = 1,
    }
}
