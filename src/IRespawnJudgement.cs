using System;
/// <summary>
/// Respawn queue. Entry records who defeated whom, so the killer is available for choosing the
/// respawn target.
/// </summary>
public interface IRespawnJudgement : IDisposable
{
    /// <summary>
    /// 追加をリクエスト
    /// </summary>
    void Entry(int killerEntryNumber, int entryNumber);

    /// <summary>
    /// リスポーンを再設定する
    /// </summary>
    void Reset();
}
