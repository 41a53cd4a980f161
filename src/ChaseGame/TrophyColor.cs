/*
 * Trophy grades from Bronze at one to Platinum at four; zero is invalid.
 */
namespace ChaseGame
{
    public enum TrophyColor
    {
        Invalid = 0,
        Bronze = 1,
        Silver = 2,
        Gold = 3,
        Platinum = 4,
    }
}
