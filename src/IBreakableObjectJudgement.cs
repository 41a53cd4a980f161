/// <summary>
/// Returns a bool from an attacker's entry number and a breakable object.
/// </summary>
public interface IBreakableObjectJudgement
{
	bool AttackCheck(int attackerEntryNumber, IBreakableObject iBO);
}
