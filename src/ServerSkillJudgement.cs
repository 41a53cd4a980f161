/*
 * Answers server-side skill questions by delegating to the skill data store. It covers gauge
 * checks, gauge use, and the activation and finish of skill effects by id, logging entry and exit
 * around each change. The constructor also builds the four skill-specific judgements from the same
 * stores and exposes them as settable properties. Dispose only drops the references, without
 * calling anything on those judgements.
 */
using System;
using ChaseGame;
using static ChaseGame.GameConstants;
using UnityEngine;

public class ServerSkillJudgement : ISkillJudgement
{
    /// <summary>ゲームメインデータストアたち</summary>
    private IGameMainDataStores gameMainDataStores;

    /// <summary>バトルチームストア</summary>
    private IBattleTeamStore battleTeamStore;

    /// <summary>スキルデータストア</summary>
    private ISkillDataStore skillDataStore;

    //------------------------------------------------------

    /// <summary>
    /// パイン爆弾の判定
    /// </summary>
    public IPineBombJudgement PineBombJudgement { get; set; }

    /// <summary>
    /// 見よ、勇者が来たぞの判定
    /// </summary>
    public IMiyomiChokureiJudgement MiyomiChokureiJudgement { get; set; }

    /// <summary>
    /// 瑠螺蔚の判定
    /// </summary>
    public IAilesMauditasJugdement AilesMauditasJugdement { get; set; }

    /// <summary>
    /// スイカ地雷の判定
    /// </summary>
    public IWaterMelonLandMineJudgement WaterMelonLandMineJudgement { get; set; }

    public ServerSkillJudgement(IGameMainDataStores iGMDS)
    {
        this.gameMainDataStores = iGMDS;
        battleTeamStore = gameMainDataStores.BattleTeamStore;
        skillDataStore = gameMainDataStores.SkillDataStore;

        // Each skill-specific judgement receives the whole stores object, so they all read the
        // same shared data as this class.
        PineBombJudgement = new ServerPineBombJudgement(iGMDS);
        WaterMelonLandMineJudgement = new ServerWaterMelonLandMineJudgement(iGMDS);
        AilesMauditasJugdement = new ServerAilesMauditasJugdement(iGMDS);
        MiyomiChokureiJudgement = new ServerMiyomiChokureiJudgement(iGMDS);
    }

    #region IDisposable Support
    /// <summary>
    /// Disposeパターン
    /// </summary>
    public void Dispose()
    {
        PineBombJudgement = null;
        WaterMelonLandMineJudgement = null;
        AilesMauditasJugdement = null;
        MiyomiChokureiJudgement = null;
    }
    #endregion // IDisposable Support

    /// <summary>
    /// 現在のスキルを使用できるか
    /// </summary>
    /// <param name="entryNumber">エントリー番号</param>
    /// <returns>使えるならtrue</returns>
    public bool CanUse(int entryNumber)
    {
        // Checks the skill the store reports as current for the entry, so the answer follows
        // whatever skill is equipped at call time.
        return skillDataStore.CanGaugeUse(entryNumber, skillDataStore.CurrentSkill(entryNumber));
    }

    /// <summary>
    /// スキルを使用できるか
    /// </summary>
    /// <param name="entryNumber">エントリー番号</param>
    /// <param name="skill">検査するスキル</param>
    /// <returns>使えるならtrue</returns>
    public bool CanUse(int entryNumber, Skill skill)
    {
        // Runs the same gauge check on a given skill without looking up the current one, so a
        // skill other than the equipped one can be tested.
        return skillDataStore.CanGaugeUse(entryNumber, skill);
    }

    /// <summary>
    /// スキルゲージを使う
    /// </summary>
    /// <param name="entryNumber">エントリー番号</param>
    public void GaugeUse(int entryNumber)
    {
        Debug.Log($"{GetType()} enter GaugeUse({entryNumber})");
        // The id returned by the store is only logged, since this method returns nothing.
        var id = skillDataStore.GaugeUse(entryNumber);
        Debug.Log($"{GetType()} leave GaugeUse({entryNumber}) {id}");
    }

    /// <summary>
    /// スキル効果が有効化
    /// </summary>
    /// <param name="entryNumber">エントリー番号</param>
    /// <param name="activatedId">スキル効果の番号</param>
    public void Activate(int entryNumber, int activatedId)
    {
        Debug.Log($"{GetType()} enter Activate({entryNumber}) {activatedId}");
        // activatedId selects which skill effect to activate. The store's result goes only to the
        // log, so a failure is not reported to the caller.
        var result = skillDataStore.Activate(entryNumber, activatedId);
        Debug.Log($"{GetType()} leave Activate({entryNumber}) {activatedId} {result}");
    }

    /// <summary>
    /// スキル効果の終了
    /// </summary>
    /// <param name="entryNumber">エントリー番号</param>
    /// <param name="activatedId">スキル効果の番号</param>
    /// <param name="cancel">中断か</param>
    public void Finish(int entryNumber, int activatedId, bool cancel)
    {
        Debug.Log($"{GetType()} enter Finish({entryNumber}) {activatedId} {cancel}");
        // cancel tells the store whether the effect was interrupted rather than ended normally. As
        // with Activate, the result goes only to the log.
        var result = skillDataStore.Finish(entryNumber, activatedId, cancel);
        Debug.Log($"{GetType()} leave Finish({entryNumber}) {activatedId} {cancel} {result}");
    }
}
