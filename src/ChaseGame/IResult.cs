/*
 * Derives a win, lose or draw outcome and per-player contribution scores from battle results.
 * Contribution is computed in two passes. First, each player gets a raw pre-score from stats
 * weighted by config rates. Then each pre-score is scaled to a share of 1000 of the total, with a
 * floor of 50.
 */
using System;
using System.Linq;
using static JALTEDOR.OblazaXrpcModuleTypes;
using UnityEngine;

namespace ChaseGame
{
    public static class IResultInfoSupport
    {

        /// <summary>
        /// リザルトの種別を取得する。
        /// </summary>
        public static BattleSettlement GetBattleSettlement(this IResultInfo result, BattleTeamDefs.EntryTeam selfTeam)
        {
            // A null result yields None, and a draw is checked before the team, so a draw never
            // counts as a win.
            if (result == null) { return BattleSettlement.None; }
            if (result.IsDraw) { return BattleSettlement.Draw; }
            if (result.WinTeam == selfTeam) { return BattleSettlement.Win; }
            return BattleSettlement.Lose;
        }

        /// <summary>
        /// Every player's contribution score, in the order of the result's player list.
        /// </summary>
        public static int[] GetContributionScores(this IResultInfo result)
        {
            // Every pre-score must be known before any final score, because each final score
            // divides by their total.
            var pre = result.ResultPlayerInfoList.Select(p => p.GetContributionPreScore()).ToArray();
            return result.ResultPlayerInfoList.Select(p => p.GetContributionScore(pre)).ToArray();
        }
    }

    public static class IResultPlayerInfoSupport
    {

        /// <summary>
        /// プレイヤーの個人リザルトから貢献度スコアを計算する
        /// </summary>
        public static int GetContributionPreScore(this IResultPlayerInfo result)
        {
            if (result == null) { return 0; }
            SystemGameConfigContributionData config = SystemDataManager.Instance.GameConfigContribution;
            // The weighted sum is truncated toward zero by the int cast; DownCountNonFullCharge,
            // not DownCount, is the term that subtracts.
            int contributionScore
                = (int)(result.KillGetterCount * config.KillScoreRate
                - result.DownCountNonFullCharge * config.DefeatedScoreRate
                + result.ChargedKeyPower * config.ChargeScoreRate / 10.0f
                + result.ChainCount * config.ChainScoreRate
                + Mathf.FloorToInt(result.DangerPoint * config.ContributionScoreRate)
                + Mathf.FloorToInt(result.AssistKillCount * config.AssistPointRate));
            // Negative sums are clamped, so a pre-score is never below 0.
            return Mathf.Max(contributionScore, 0);
        }

        /// <summary>
        /// プレイヤーの個人リザルトから貢献度スコアを取得する。
        /// </summary>
        public static int GetContributionScore(this IResultPlayerInfo result, int[] allMemberContributionPreScore)
        {
            int totalScore = 0;
            foreach (int score in allMemberContributionPreScore)
            {
                totalScore += score;
            }
            // When every pre-score is 0, the 1000 points are split evenly, e.g. 4 players get 250
            // each.
            if (totalScore == 0)
            {
                return 1000 / allMemberContributionPreScore.Length;
            }
            // Integer share of 1000 with a floor of 50: pre-scores 300, 100, 100 and 0 give 600,
            // 200, 200 and 50, so results can sum above 1000. This player's pre-score is
            // recalculated rather than read from the array.
            return Math.Max(50, 1000 * result.GetContributionPreScore() / totalScore);
        }
    }
}
