/*
 * Read-only view of one set ability: its ID, parameters, ability points, set position, and effect,
 * duration and requirement values.
 */
using ChaseGame;

public interface IAbilityDataSet
{
	int ID { get; }
	AbilityParam Parameter { get; }
	float AbilityPoint { get; }
	GameConstants.AbilitySetPosition AbilitySetPos { get; }
	float GetEffectVal();
	float GetEffectiveTime();
	float GetRequirementVal();
}
