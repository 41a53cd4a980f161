/*
 * Stores each player's abilities by entry number: SetAbility registers one unique ability and two
 * others with their levels, the server fixed update steps them, and lookups return the list,
 * unique ID, AP rate or level for an entry. Changes are reported through four Action properties
 * that callers assign.
 */
using System;
using System.Collections.Generic;
using ChaseGame;

public interface IAbilityDataStore : IDisposable
{
	void OnServerFixedUpdate();
	void SetAbility(int entryNumber, int uAId, int cA1Id, int cA2Id, int uALv, int cA1Lv, int cA2Lv);
	List<IAbilityDataSet> GetAbilityList(int entryNum);
	/// <summary>
	/// ServerCollectWorldSnapshot and ClientApplyWorldSnapShot take the same dictionary and arrays,
	/// so data filled on the server side can be passed unchanged to the client side.
	/// </summary>
	void ServerCollectWorldSnapshot(Dictionary<(int uAId, int cALv), bool[]> abilityEffecive, float[] apList,
	bool[][] UniqueAbilityContainAbilityEffect);
	void ClientApplyWorldSnapShot(Dictionary<(int uAId, int cALv), bool[]> abilityEffecive, float[] apList,
	bool[][] UniqueAbilityContainAbilityEffect);
	bool ConsumeCost(int entryNum, GameConstants.AbilityCostType costType, GameConstants.AbilityCostTiming timing);
	void NotAllowed(int entryNumber, bool canUse);
	float GetUniqueAbilityAPRate(int entryNumber);
	int GetUniqueAbilityId(int entryNumber);
	int GetAbilityLevel(int entryNumber, GameConstants.AbilitySetPosition setPos);


	Action<int, int, IAbilityDataSet, bool> OnChangeAbilityStagingEffect { get; set; }
	Action<int, float> OnChangeClientPlayerAbilityGauge { get; set; }
	Action<int, int, IAbilityDataSet, bool> OnChangeEnableAbility { get; set; }
	Action<int, IAbilityDataSet> OnChangeAbilityPoint { get; set; }
}
