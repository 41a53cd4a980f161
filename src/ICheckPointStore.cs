/*
 * Holds every check point. Server methods check, clear or mark them all, clients mirror the server
 * through either ClientApply overload, and OnChangeCheckPointCount and OnServerCheck report count
 * changes and server-side checks.
 */
using System;

public interface ICheckPointStore : IDisposable
{
    ICheckPoint[] CheckPoints { get; }
    void ServerAllCheckClear();
    void ServerAllChecked(bool reset);
    void ServerAllClearOrChecked(bool reset);
    /// <summary>
    /// 定期的にチェックポイントの残数に応じてクライアントにも効果を送る
    /// </summary>
    void ServerCollectedUpdate();
    void ServerCheck(int checkPointId, int checkerEntryNumber);

    Action<int, int, bool> OnChangeCheckPointCount { get; set; }
    Action<int, int> OnServerCheck { get; set; }

    void ClientApply(int checkPointId, bool isChecked, int checkerEntryNumber);
    void ClientApply();
    /// <summary>
    /// チェックポイント残り1でカウントなしバグを、サーバーチート入力(デバッグ用)で再現する
    /// チェックポイント0粒の時に元のチェックポイントが破棄される部分で処理されるのを回避する
    /// </summary>
    void ServerDebugCheckPointOneLeft();
}
