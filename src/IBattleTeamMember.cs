/*
 * Per-player team state: team, role and friend flag are written through set-only properties and
 * read through separate getters, OnChangeRole reports role changes, and down state with the
 * killer's entry number is set, reset or applied on the client.
 */
using System;
using ChaseGame;

public interface IBattleTeamMember
{
	int EntryNumber { get; }
	BattleTeamDefs.EntryTeam SetTeam { set; }

	/// <summary>
	/// チーム変更の後は、役割が変わる時はIsBootChangeNewRole = trueの事。
	/// </summary>
	BattleTeamDefs.EntryTeam Team { get; }

	/// <summary>  役割を変更する時、使用（BattleTeamStoreクラスの仕事）</summary>
	GameConstants.Role SetRole { set; }
	GameConstants.Role Role { get; }
	Action<GameConstants.Role, GameConstants.Role> OnChangeRole { get; set; }
	GameConstants.Role NextRole { get; }
	bool SetFriend { set; }
	bool IsClientFriend { get; }
	bool IsClientEnemy { get; }
	bool IsDown { get; }
	int KillerEntryNumber { get; }
	/// <summary>
	/// SetDown takes the killer's entry number; ClientApply takes a down flag and killer number
	/// together in one call.
	/// </summary>
	void SetDown(int killerEntryNumber);

	void ResetDown();

	/// <summary> プレイヤーかどうか </summary>
	bool IsPlayer { get; set; }

	/// <summary> クライアント側に情報を適用する </summary>
	bool ClientApply(bool isDownded, int killerEntryNumber);
}
