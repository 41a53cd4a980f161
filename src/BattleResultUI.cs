using System.Linq;
using ChaseGame;
using JALTEDOR;
using UnityEngine;

/// <summary>
/// The battle's result through the result views: every player's contribution score (a share of 1000) and rank in the
/// ranking list, the cabinet player's own numbers, and its character's achievements (the totals of the plays in its data, its
/// outfits) with this battle's medals marked new.
/// </summary>
public class BattleResultUI : MonoBehaviour
{
    [SerializeField] PlayScoreRankingView m_Ranking;
    [SerializeField] BattleStatusView m_Status;
    [SerializeField] CharacterAchievementView m_Achievement;

    public void Show(IResultInfo result)
    {
        var players = result.ResultPlayerInfoList;
        var scores = result.GetContributionScores();
        m_Ranking.Contents = players.Select((p, i) => new PlayerScore(p.Name, p.TitleId, scores[i], 1 + scores.Count(x => x > scores[i]), p.CharacterId)).OrderBy(e => e.Ranking).ToList();
        m_Ranking.Play();

        var me = players[result.ListIndexClientPlayer];
        m_Status.Apply(me);
        bool win = result.GetBattleSettlement(me.Team) == BattleSettlement.Win, mvp = scores[result.ListIndexClientPlayer] == scores.Max();
        var medals = MedalJudger.GetResultMedalList(result).Select(m => m.medalID).ToList();
        var data = ChaseGame.UserData.XrpcDataManager.Instance;
        m_Achievement.Apply(data.StatsData.GetAchievementByCharacter(me.CharacterId), data.PossessionData.GetAccessaryPossesionCountSliceChara(me.CharacterId, result.TeamRoles[(int)me.Team]), win, mvp, me.KillGetterCount > 0);
        foreach (var id in medals) { var view = m_Achievement.Get(id); if (view != null) view.IsMarked = true; }
    }
}
