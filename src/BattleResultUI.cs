using System.Linq;
using ChaseGame;
using JALTEDOR;
using UnityEngine;

/// <summary>
/// The battle's result through the result views: every player's contribution score (a share of 1000) and rank in the
/// ranking list, the cabinet player's own numbers, and its character's achievements with this battle's medals marked new.
/// </summary>
public class BattleResultUI : MonoBehaviour
{
    [SerializeField] PlayScoreRankingView m_Ranking;
    [SerializeField] BattleStatusView m_Status;
    [SerializeField] CharacterAchievementView m_Achievement;

    public void Show(IResultInfo result)
    {
        var players = result.ResultPlayerInfoList;
        var pre = players.Select(p => p.GetContributionPreScore()).ToArray();
        var scores = players.Select(p => p.GetContributionScore(pre)).ToArray();
        m_Ranking.Contents = players.Select((p, i) => new PlayerScore(p.Name, p.TitleId, scores[i], 1 + scores.Count(x => x > scores[i]), p.CharacterId)).OrderBy(e => e.Ranking).ToList();
        m_Ranking.Play();

        var me = players[result.ListIndexClientPlayer];
        m_Status.Apply(me);
        bool win = result.GetBattleSettlement(me.Team) == BattleSettlement.Win, mvp = scores[result.ListIndexClientPlayer] == scores.Max();
        var medals = MedalJudger.GetResultMedalList(result).Select(m => m.medalID).ToList();
        m_Achievement.Apply(medals, win ? 1 : 0, mvp ? 1 : 0, me.KillGetterCount, 0, win, mvp, me.KillGetterCount > 0);
        foreach (var id in medals) { var view = m_Achievement.Get(id); if (view != null) view.IsMarked = true; }
    }
}
