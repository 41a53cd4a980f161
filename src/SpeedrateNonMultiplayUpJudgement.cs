/*
 * Tracks a non-additive speed rate for each player. At construction it creates one entry per team
 * member, each starting at 1, and listens to speed-up buff changes. Only skill-sourced
 * COMMON_SPEED_NON_ADD values change a rate, and Value returns that rate unchanged. Dispose
 * removes the handler.
 */
using ChaseGame;
using UnityEngine;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

/// <summary>
/// 求めるスピードレートをそのまま返す
/// </summary>
public class SpeedrateNonMultiplayUpJudgement : ISpeedrateNonMultiplayUpJudgement
{

    private class ByPlayer
    {
        public void RenewRate(BattleBuffConstants.BuffSource source, BattleBuffConstants.EffectSpeedUpType type, float val)
        {
            // Sources other than SKILL are ignored.
            switch (source)
            {
                case BattleBuffConstants.BuffSource.SKILL:
                    RenewSkillRate(type, val);
                    break;
            }
        }


        public void RenewSkillRate(BattleBuffConstants.EffectSpeedUpType type, float val)
        {
            switch (type)
            {
                // Additive common speed and dash speed are not supported here, so they only log an
                // error and leave the rate unchanged.
                case BattleBuffConstants.EffectSpeedUpType.COMMON_SPEED:
                    Debug.LogError(string.Format("非加算スピードレートへの{0}効果が適用されていません", type));
                    break;
                case BattleBuffConstants.EffectSpeedUpType.COMMON_SPEED_NON_ADD:
                    // The value is an offset from 1, so -0.2 gives 0.8, and it replaces the
                    // previous rate instead of adding to it.
                    CurrentRate = 1f + val;
                    break;
                case BattleBuffConstants.EffectSpeedUpType.DASH_SPEED:
                    Debug.LogError(string.Format("非加算スピードレートへの{0}効果が適用されていません", type));
                    break;
            }
        }

        const float DEFAULT_RATE = 1; public float CurrentRate { get; private set; } = DEFAULT_RATE;
    }


    private ByPlayer[] byPlayers;
    private IBattleBuffDataStore battleBuffDataStore;




    public SpeedrateNonMultiplayUpJudgement(IGameMainDataStores iGMDS)
    {
        battleBuffDataStore = iGMDS.BattleBuffEffectStore;
        this.battleBuffDataStore.OnChangeSpeedUpBuff += this.OnChangeSpeedUpBuff;

        // Sized from the team member count, so entry numbers index members directly.
        this.byPlayers = new ByPlayer[iGMDS.BattleTeamStore.Members.Length];

        for (int i = 0; i < this.byPlayers.Length; i++)
        {
            this.byPlayers[i] = new ByPlayer();
        }
    }

    public void Dispose()
    {
        if (battleBuffDataStore != null)
        {
            battleBuffDataStore.OnChangeSpeedUpBuff -= this.OnChangeSpeedUpBuff;
            battleBuffDataStore = null;
        }
    }

    void OnChangeSpeedUpBuff(BattleBuffConstants.BuffSource source, BattleBuffConstants.EffectSpeedUpType type, int targetEntryNumber, float val)
    {
        //移動速度バフを適応する数値に変化があったら、その変化した返信にバフを適応する値として更新する。
        if (0 <= targetEntryNumber && targetEntryNumber < this.byPlayers.Length)
        {
            // Entry numbers outside the array are ignored instead of indexing out of range.
            this.byPlayers[targetEntryNumber].RenewRate(source, type, val);
        }

    }

    public float Value(int entryNumber)
    {
        return byPlayers[entryNumber].CurrentRate;
    }
}
