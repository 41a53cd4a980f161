/*
 * Tracks master key power per team and total charge per player. The server charges and reads these
 * values, and clients set them. Direct methods change power or adjust the limits. OnChangePower
 * and OnTeamIsFull report changes and a team reaching full.
 */
using System;

public interface IMasterKeyStore : IDisposable
{
    int MasterKeyPower(BattleTeamDefs.EntryTeam team);
    bool IsFull(BattleTeamDefs.EntryTeam team);
	int ServerGetMasterKeyPower(BattleTeamDefs.EntryTeam team);
	int ServerTotalCharge(int entryNumber);
	void ClientSetTotalCharge(int entryNumber, int charge);
    void ClientSetMasterKeyPower(BattleTeamDefs.EntryTeam team, int applyScore);
    void ServerCharge(BattleTeamDefs.EntryTeam team, int entryNumber, float mag);
    void DirectChargePower(BattleTeamDefs.EntryTeam team, int value);
    void DirectAdjustChargeMax(BattleTeamDefs.EntryTeam team, float rate);
    void DirectAdjustChargeMin(BattleTeamDefs.EntryTeam team, float rate);
    void Reset();
    Action<IMasterKeyStore> OnChangePower { get; set; }
    Action<BattleTeamDefs.EntryTeam> OnTeamIsFull { get; set; }

    void ServerDebugScore(int sA, int sB);

    float ServerDebugChargeConvertRate(float add);
}
