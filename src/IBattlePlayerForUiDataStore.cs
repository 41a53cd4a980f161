using System;

/// <summary> プレイヤーIDとキャラクターIDのデータを保持するItemData用 </summary>
public interface IBattlePlayerForUIDataStore : IDisposable
{
	/// <summary> クライアントのPlayerEntryNumber </summary>
	int ClientEntryNumber { get; }

	/// <summary>
	/// Players split by side relative to the client's own entry.
	/// </summary>
	IBattlePlayerForUI[] Friends { get; }
	IBattlePlayerForUI[] Enemies { get; }

	/// <summary> IItemList から指定したIDのItemDataを取得する </summary>
	IBattlePlayerForUI BattlePlayerForUI(int entryNumber);

	/// <summary>
	/// Takes the UI ids from the player unit root.
	/// </summary>
	void SetUiId(IBattlePlayerUnitRoot iBPUR);
}
