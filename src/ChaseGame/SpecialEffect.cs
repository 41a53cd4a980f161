/*
 * Special display effect; NORMAL is zero and IMAGE_CHANGE_STAND is one.
 */
namespace ChaseGame
{
    public enum SpecialEffect
    {
        NORMAL = 0,
        IMAGE_CHANGE_STAND = 1,
    }
}
