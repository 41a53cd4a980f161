/*
 * Visual style of a Shogo; NORMAL is zero, followed by two colour variants.
 */
namespace ChaseGame
{
    public enum ShogoVisualType
    {
        NORMAL = 0,
        COLOR1,
        COLOR2,
    }
}
