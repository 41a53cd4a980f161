/*
 * Holds one matched player's data, which is replaced as a whole through SetPlayerData.
 */
using ChaseGame;
using System;

public interface IMatchingPlayerDataStore : IDisposable
{
	/// <summary>
	/// Read-only player data: group, rank, power, character, name visibility, title and
	/// customisation, skill and ability ids with their levels, and chat id arrays for each role.
	/// </summary>
	public interface IMatchingPlayerData
	{
		string GroupId { get; }
		GameConstants.MatchingRank MatchingRank { get; }
		int Power { get; }
		int CharaId { get; }
		string Name { get; }
		bool HideName { get; }
		bool IsHuman { get; }
		int TitleId { get; }
		CharacterModelCustomize Customize { get; }
		int USkillId { get; }
		int CSkillId { get; }
		int USkillLevel { get;}
		int CSkillLevel { get;}
		int UAbilityId { get; }
		int CAbility1Id { get; }
		int CAbility2Id { get; }
		int UAbilityLevel { get;}
		int CAbility1Level { get;}
		int CAbility2Level { get;}
		int[] ChaserChatIds { get; }
		int[] GetterChatIds { get; }
		ushort ComId { get; }
		bool IsBurst { get; }
	}

	void SetPlayerData(IMatchingPlayerData pData);
	IMatchingPlayerData PlayerData { get; }
}
