/*
 * Judges on the server whether a player is hit by the train, and a No variant always misses. The
 * server variant subscribes to phase changes at construction and caches whether the current phase
 * allows hits. It unsubscribes in Dispose, so Dispose must run while the data stores still exist.
 * A hit needs a Getter who is not down during an enabled phase.
 */
using System;
using ChaseGame;
public class NoMiyomiChokureiJudgement : IMiyomiChokureiJudgement
{
    public bool CheckHit(int entryNumber)
    {
        return false;
    }

    public void Dispose()
    {
    }
}
/// <summary>
/// サーバー上で実際にプレイヤーが見よみチョクレイトレインに当たったかの判定を行うクラス
/// </summary>
public class ServerMiyomiChokureiJudgement : IMiyomiChokureiJudgement
{
    private IGameMainDataStores gameMainDataStores;
    /// <summary>
    /// Starts false, so no hit counts until a phase change arrives.
    /// </summary>
    private bool isEnablePhase = false;
    public ServerMiyomiChokureiJudgement(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        IGameMainPhaseStore phaseStore = gameMainDataStores.PhaseStore;
        phaseStore.OnChange += OnChangePhase;
    }

    public void Dispose()
    {
        IGameMainPhaseStore phaseStore = gameMainDataStores.PhaseStore;
        phaseStore.OnChange -= OnChangePhase;
        gameMainDataStores = null;
    }

    public bool CheckHit(int entryNumber)
    {
        IBattleTeamMember member = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber).TeamMember;
        return (member.Role == GameConstants.Role.Getter)//逃げるが
            && (!member.IsDown)//ダウンしておらず
            && isEnablePhase; //フェーズも条件を満たしているかどうか
    }

    public void OnChangePhase(GameMainPhaseDefine.Phase fromP, GameMainPhaseDefine.Phase toP)
    {
        // Only Normal, OverTime and SuddenDeath enable hits, and any other target phase turns them
        // off again.
        isEnablePhase =
            (toP == GameMainPhaseDefine.Phase.Normal)
            || (toP == GameMainPhaseDefine.Phase.OverTime)
            || (toP == GameMainPhaseDefine.Phase.SuddenDeath);
    }
}
