/*
 * Kind of extra character attachment; zero is invalid and one means none.
 */
namespace ChaseGame
{
    public enum CharaOthersCategoty
    {
        Invalid = 0,
        None = 1,
        ModelAttach = 2,
        Pet = 3,
    }
}
