using System;
/// <summary>
/// Per-player check for pine bomb hits. The team is passed in so that a bomb's effect can depend on
/// which side the player is on.
/// </summary>
public interface IPineBombJudgement : IDisposable
{
    /// <summary>
    /// プレイヤーに爆弾が当たっているかどうか
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="team"></param>
    /// <returns></returns>
    bool CheckHitBomb(int entryNumber, BattleTeamDefs.EntryTeam team);
}
