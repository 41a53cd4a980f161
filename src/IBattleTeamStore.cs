/*
 * Holds team membership and per-player battle counts for every entry number: Member and Members
 * give read access to each IBattleTeamMember, Server methods change teams, roles and down state
 * and read counts, and ClientApply and ClientSet methods write the same values on the client side.
 * Changes are reported through the Action properties, which callers assign.
 */
using System;
using ChaseGame;

public interface IBattleTeamStore
{
	Action<BattleTeamStore> OnServerChangeTeamRole { get; set; }
	Action<int, GameConstants.Role> OnServerChangeLobbyRole { get; set; }
	Action<int> OnServerChangeCustomize { get; set; }
	Action<int, GameConstants.Role> OnClientApplyRole { get; set; }
	Action<int, int, int> OnDown { get; set; }
	Action<int> OnResetDown { get; set; }
	int DownRemain { get; }
	BattleTeamDefs.EntryTeam SecondAttackTeam { get; }

	/// <summary> インターフェイスを介しての値の読取専用 </summary>
	IBattleTeamMember Member(int entryNumber);
	IBattleTeamMember[] Members { get; }
	void SetTeam(int entryNumber, BattleTeamDefs.EntryTeam t);
	void ServerSetSecondAttackTeam(BattleTeamDefs.EntryTeam sat);
	void ServerDown(int killerEntryNumber, int entryNumber, bool isDownCom, bool isDownTeamFullCharge);
	/// <summary>
	/// Counts come in pairs: a Server getter by entry number and a ClientSet setter taking the same
	/// entry number and an int, so a value read on the server can be written into a client's store.
	/// </summary>
	int ServerDownCount(int entryNumber);
	void ClientSetDownCount(int entryNumber, int count);
	int ServerDownCountNonFullCharge(int entryNumber);
	void ClientSetDownCountNonFullCharge(int entryNumber, int count);
	int ServerKillCount(int entryNumber);
	void ClientSetKillCount(int entryNumber, int killCount);
	int ServerAssistKillCount(int entryNumber);
	void ServerAddAssistKillCount(int entryNumber, int addVal);
	void ClientSetAssistKillCount(int entryNumber, int assistKillCount);
	void ClientSetKill3ComboCount(int entryNumber, int count);
	int ServerKill3ComboCount(int entryNumber);

	/// <summary> aとbを入れ替える </summary>
	void ServerChangeRole(GameConstants.Role aRole, GameConstants.Role bRole);

	void ServerSwapRole();
	void ServerChangeLobbyRole(int entryNumber);
	void ServerChangeCustomize(int entryNumber);
	GameConstants.Role ServerGetRole(BattleTeamDefs.EntryTeam team);
	void ServerGetterRespawned(int entryNumber);
	bool IsDownCountMax();
	void ServerDirectChangeRespawnCount(BattleTeamDefs.EntryTeam team, int count);

	/// <summary> クライアントのプレイヤー番号 </summary>
	int ClientPlayerEntryNumber { get; set; }
	/// <summary> クライアントが持つ情報を、直接適用する。（個別情報） </summary>
	void ClientApply(int entryNumber, BattleTeamDefs.EntryTeam et, GameConstants.Role role, bool isDowned,
	int killerEntryNumber);
	/// <summary> クライアントが持つ情報を、直接適用する。(共通情報)</summary>
	void ClientApply(int downRemain, BattleTeamDefs.EntryTeam secondAttackTeam);

	/// <summary>
	/// IsEnemy and IsFriend take only the target's entry number, so the player they compare against
	/// is not a parameter and comes from the store's own state.
	/// </summary>
	void RenewTeamFriends();
	bool IsEnemy(int targetEntryNumber);
	bool IsFriend(int targetEntryNumber);
}
