/*
 * Wraps the single escape button. ServerEnter records an entry, the server writes state into an
 * INetEscape snapshot and clients apply it, and callbacks report escape possibility and entries.
 */
using System;

public interface IEscapeButtonStore : IDisposable
{
	IEscapeButton EscapeButton { get; }
	void ServerEnter(int entryNumber);
	Action<bool> OnChangeEscapePossible { get; set; }
	Action OnServerEscapeEnter { get; set; }
	Action<int> OnEscapeEnter { get; set; }
	void ServerCollectWorldSnapshot(INetEscape netEscape);
	void ClientApply(INetEscape netEscape);
	int ServerGetFirstEscapeEntryNumber();
	int ServerGetEscapeBlockCount(BattleTeamDefs.EntryTeam team);
	public interface INetEscape
	{
		bool PhaseIsOk { get; set; }
		bool ScoreIsOk { get; set; }
		bool Escaped { get; set; }
		int FirstEntryNumber { get; set; }
	}
}
