/*
 * Holds per-player matching data for a match and relays the match-fix notification. The
 * constructor allocates one MatchingPlayerDataStore per battle team member. Each slot stays
 * without data until SetPlayerData is called. MatchMakeFix only forwards its arguments to
 * OnMatchMakeFix. Dispose releases every slot and clears the array.
 */
using System;
using ChaseGame;
using UnityEngine;

/// <summary>
/// 対戦時のマッチング情報用データストア
/// </summary>
public class MatchingDataStore : IMatchingDataStore {

    // マッチング情報を格納する配列（プレイヤー人数分）
    private IMatchingPlayerDataStore[] _players;
    public IMatchingPlayerDataStore[] Players { get { return _players; } }

    public MatchingDataStore(IGameMainDataStores iGMDS) {
        // プレイヤー人数分インスタンスを生成
        IMatchingPlayerDataStore[] pdsArray = new MatchingPlayerDataStore[iGMDS.BattleTeamStore.Members.Length];
        _players = pdsArray;
        for (int i = 0; i < _players.Length; i++) {
            _players[i] = new MatchingPlayerDataStore();
        }
    }

    /// <summary>
    /// リソースを破棄する。
    /// </summary>
    public void Dispose() {
        // Because _players is set to null below, a second Dispose skips this block and does
        // nothing.
        if (_players != null) {
            for (int i = 0; i < _players.Length; i++) {
                _players[i].Dispose();
            }
            // From here on, Players returns null.
            _players = null;
        }
    }

    /// <summary>
    /// マッチメイクを決定する。
    /// </summary>
    public void MatchMakeFix(int matchId, string stageId, int humanCount, GameConstants.Role aRole, GameConstants.Role bRole) {
        // 決定を通知
        OnMatchMakeFix?.Invoke(matchId, stageId, humanCount, aRole, bRole);
    }

    /// <summary>
    /// マッチメイク決定通知ハンドラ。
    /// </summary>
    public Action<int, string, int, GameConstants.Role, GameConstants.Role> OnMatchMakeFix { get; set; }

    /// <summary>
    /// プレイヤーの入室を通知するハンドラ。
    /// </summary>
    public Action<int> OnEntryPlayer { get; set; }
}

/// <summary>
/// 対戦時のマッチング情報プレイヤー用データストア
/// </summary>
public class MatchingPlayerDataStore : IMatchingPlayerDataStore {

    // マッチング情報
    private IMatchingPlayerDataStore.IMatchingPlayerData _playerData;
    public IMatchingPlayerDataStore.IMatchingPlayerData PlayerData { get { return _playerData; } }

    public MatchingPlayerDataStore() {
    }

    /// <summary>
    /// リソースを破棄する。
    /// </summary>
    public void Dispose() {
        if (_playerData != null) {
            _playerData = null;
        }
    }

    /// <summary>
    /// マッチング情報を設定
    /// </summary>
    public void SetPlayerData(IMatchingPlayerDataStore.IMatchingPlayerData pData) {
        // Replaces any earlier data without disposing it.
        _playerData = pData;
    }
}
