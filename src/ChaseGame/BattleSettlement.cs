
/*
 * Outcome of a battle, with zero meaning no outcome.
 */
namespace ChaseGame
{
    public enum BattleSettlement
    {
        None = 0,
        Win,        // 勝利
        Lose,
        Draw,
    }
}
