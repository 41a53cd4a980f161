using System;

/// <summary>
/// Owns the stage's switched shutters and per-player counts. The server fills the NetState and hit
/// count arrays and clients apply them, with index i matching SwitchedShutters[i]. Debug close is
/// for testing only.
/// </summary>
public interface IShutterStore : IDisposable
{
    /// <summary>
    /// 生成時にStageターゲットにセットしたスイッチシャッターを提供
    /// </summary>
    ISwitchedShutter[] SwitchedShutters { get; }

    /// <summary>
    /// 入力されたアクションボタンの状態を提供
    /// </summary>
    bool[] IsActionbuttonOns { get; }

    /// <summary>
    /// プレイヤー入力があった際の独自処理
    /// </summary>
    void OnServerInputUpdate(int entryNumber, IChaseBattleInput input);

    /// <summary>
    /// シャッターの状態と被弾回数をクライアントに渡す
    /// </summary>
    void ServerCollectWorldSnapshot(ISwitchedShutter.NetState[] applySwitchedShutters, int[] hitCounts);
    
    /// <summary>
    /// シャッターの状態と被弾回数を受信して適用する
    /// </summary>
    void ClientApply(ISwitchedShutter.NetState[] applySwitchedShutters, int[] hitCounts);
    
    /// <summary>
    /// シャッターの破壊数をサーバーサイドでカウント
    /// </summary>
    void ServerAddDestroyCount(int attackerEntryNumber);
    
    /// <summary>
    /// シャッターの被弾数をサーバーサイドでカウント
    /// </summary>
    void ServerAddHitCount(int wakeupEntryNumber);

    /// <summary>
    /// シャッターの被弾数の取得
    /// </summary>
    int ServerResultHitCount(int entryNumber);

    /// <summary>
    /// シャッターの被弾数の保存
    /// </summary>
    void ClientSetResultHitCount(int entryNumber, int count);

    /// <summary>
    /// シャッターの破壊数をリザルトで取得
    /// </summary>
    int ServerResultDestroyedCount(int entryNumber);

    /// <summary>
    /// シャッターの破壊数をクライアントに保存
    /// </summary>
    void ClientSetResultDestroyedCount(int entryNumber, int count);
    
    /// <summary>
    /// デバッグ用 全てのシャッターを閉める
    /// </summary>
    void DebugAllShutterClose();
}
