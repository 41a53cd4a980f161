using System;
/// <summary>
/// Role swap gate. OnReady fires when IsChangeReady becomes true, and ChangeStarted must precede
/// ChangeCompleted.
/// </summary>
public interface IRoleJudgement : IDisposable
{
    /// <summary>
    /// ロール切り替えが可能かどうか
    /// </summary>
    bool IsChangeReady { get; }

    /// <summary>
    /// チェンジ開始処理
    /// </summary>
    void ChangeStarted();

    /// <summary>
    /// チェンジ完了処理
    /// </summary>
    void ChangeCompleted();
    
    /// <summary>
    /// チェンジが可能になったときに呼ばれるイベント
    /// </summary>
    Action OnReady { get; set; }
}
