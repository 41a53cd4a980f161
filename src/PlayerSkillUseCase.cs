/*
 * Per-player use cases that bind one entry number to the battle's data stores and rule judgements,
 * covering ability cost and id, the dash gauge, skill data and rules, and speed rates. PlayerSkill
 * tracks one activated skill through GaugeUsed, Activated and Finished. It is timed by
 * OnUpdateTime calls and watched by an async loop, which invokes the end callback on completion
 * but not on cancel. PlayerSpeedRate supplies the factors that CalculateMove multiplies into
 * movement speed.
 */
using ChaseGame;
using static ChaseGame.GameConstants;
using System;

/// <summary>
/// The stages of a PlayerSkill: GaugeUsed on creation, Activated by Activate, and Finished on
/// completion or cancel. PlayerSkill itself never assigns None.
/// </summary>
public class PlayerSkillState
{
    public enum State
    {
        None,
        GaugeUsed,
        Activated,
        Finished
    }
}
public class PlayerAbilityUseCase : IPlayerAbilityUseCase, IDisposable
{
    private IGameMainDataStores gameMainDataStores;
    private int entryNumber = int.MinValue;

    public PlayerAbilityUseCase(int entryNum, IGameMainDataStores iGMDS)
    {
        entryNumber = entryNum;
        gameMainDataStores = iGMDS;
    }

    public int UniqueAbilityID
    {
        get
        {
            return gameMainDataStores.AbilityDataStore.GetUniqueAbilityId(entryNumber);
        }
    }
    /// <summary>
    /// アビリティコストの消費
    /// </summary>
    public bool ConsumeCost(AbilityCostTiming timing)
    {
        // The non-short-circuit & means all four cost types are consumed for this timing even if
        // an earlier one fails. The result is true only when every call returns true.
        return
            gameMainDataStores.AbilityDataStore.ConsumeCost(entryNumber, AbilityCostType.AbilityPoint, timing) &
            gameMainDataStores.AbilityDataStore.ConsumeCost(entryNumber, AbilityCostType.DashGauge, timing) &
            gameMainDataStores.AbilityDataStore.ConsumeCost(entryNumber, AbilityCostType.MainSkillGauge, timing) &
            gameMainDataStores.AbilityDataStore.ConsumeCost(entryNumber, AbilityCostType.SubSkillGauge, timing);
    }

    /// <summary>
    /// After disposal, UniqueAbilityID and ConsumeCost throw NullReferenceException.
    /// </summary>
    public void Dispose()
    {
        gameMainDataStores = null;
    }
}

/// <summary>
/// Passes dash queries and commands for one entry to the dash gauge, using the gauge's server-side
/// calls for dashable, activate and deactivate.
/// </summary>
public class PlayerDash : IPlayerDash
{
    private int entryNumber;
    private IDashGauge dashGauge;
    public PlayerDash(int eN, IDashGauge iDG)
    {
        entryNumber = eN;
        dashGauge = iDG;
    }

    public bool IsDashable()
    {
        return dashGauge.ServerIsDashable(entryNumber);
    }

    public void ActivateDash()
    {
        dashGauge.ServerActivate(entryNumber);
    }

    public void DeactivateDash()
    {
        dashGauge.ServerDeactivate(entryNumber);
    }

    public bool IsActivatingDash()
    {
        return dashGauge.IsActivating(entryNumber);
    }
}

/// <summary>
/// One skill use. After Activate, OnUpdateTime must be fed elapsed time until the duration is
/// reached; completion or Cancel leaves it Finished.
/// </summary>
public class PlayerSkill : IPlayerSkill, IDisposable
{
    public SkillDataParam SkillParam { get; private set; }

    public int SkillLevel { get; private set; }

    public bool IsActivated { get; private set; }

    public PlayerSkillState.State ActiveState { get; private set; }

    public int ActivatedId { get; private set; }
    private float timer;
    private bool completed;
    private bool canceled;
    /// <summary>
    /// Stays at this large value until Activate sets the real duration, so OnUpdateTime before
    /// Activate completes the skill only if the timer reaches int.MaxValue.
    /// </summary>
    private float durationTime = int.MaxValue;

    public PlayerSkill(SkillDataParam skillParam, int skillLevel, int aId)
    {
        this.SkillParam = skillParam;
        SkillLevel = skillLevel;
        this.ActivatedId = aId;
        this.ActiveState = PlayerSkillState.State.GaugeUsed;
        this.IsActivated = false;
    }

    public void Activate(Action endCall)
    {
        IsActivated = true;
        ActiveState = PlayerSkillState.State.Activated;
        // The task is not awaited, so Activate returns at once while the task keeps polling.
        activateTask(endCall);
        UnityEngine.Debug.Log($"{GetType()} Activate {ActivatedId}:{IsActivated}");
    }

    private async System.Threading.Tasks.Task activateTask(Action endCall)
    {
        // The timer restarts here, so time passed before activation does not count.
        this.timer = 0;
        durationTime = SkillParam.GetDuration(SkillLevel);
        // A zero or negative configured duration becomes 1.0; for example, 0 gives 1.0.
        durationTime = durationTime <= 0 ? 1.0f : durationTime;
        UnityEngine.Debug.Log($"{GetType()} dt:{durationTime} {SkillParam.name}");
        // Polls every 16 ms. The loop ends only when OnUpdateTime, ForceFinishTime or Cancel sets
        // a flag.
        while (!completed && !canceled)
        {
            await System.Threading.Tasks.Task.Delay(16);
        }
        // endCall runs only on normal completion; a cancelled skill finishes without it.
        if (!canceled)
        {
            endCall?.Invoke();
        }
        ActiveState = PlayerSkillState.State.Finished;
    }

    public void OnUpdateTime(float dt)
    {
        this.timer += dt;
        if(this.durationTime <= this.timer)
        {
            completed = true;
            UnityEngine.Debug.Log($"{GetType()} OnUpdateTime completed {durationTime}<={timer}");
        }
    }

    public void ForceFinishTime()
    {
        UnityEngine.Debug.Log($"{GetType()} ForceFinishTime ActivatedId:{ActivatedId} name:{SkillParam.name} lv:{SkillLevel}");
        // Adds exactly the remaining time so the timer reaches durationTime; for example, duration
        // 3 with timer 1.2 adds 1.8.
        OnUpdateTime(durationTime - timer);
    }

    /// <summary>
    /// Sets Finished at once. The polling task also ends on its next check, without calling
    /// endCall.
    /// </summary>
    public void Cancel()
    {
        completed = true;
        canceled = true;
        ActiveState = PlayerSkillState.State.Finished;
    }

    public void Dispose()
    {
        Cancel();
    }
}

/// <summary>
/// IsSkillButtonTrigger is true for any non-server instance. Only on the server does it read the
/// special button, through the supplied input getter, which is called on each check.
/// </summary>
public class PlayerSkill006
{
    public PlayerSkill006(Func<IChaseBattleInput> _getInput, IGameMainDataStores _gameMainDataStore)
    {
        this.getInput = _getInput;
        this.gameMainDataStore = _gameMainDataStore;
    }

    private Func<IChaseBattleInput> getInput;

    private IGameMainDataStores gameMainDataStore;

    public bool IsSkillButtonTrigger()
    {
        return !gameMainDataStore.IsServer || this.getInput().IsSpecialButtonPress();
    }
}

/// <summary>
/// Passes skill data lookups to the skill store and skill rule calls to the skill judgement, all
/// for one entry. Dispose drops the store, after which members throw NullReferenceException.
/// </summary>
public class PlayerSkillUseCase : IPlayerSkillUseCase, IDisposable
{
    private IGameMainDataStores gameMainDataStores;
    private int entryNumber = int.MinValue;

    public PlayerSkillUseCase(int en, IGameMainDataStores iGMDS)
    {
        entryNumber = en;
        gameMainDataStores = iGMDS;
    }

    public SkillDataParam CurrentSkill
    {
        get
        {
            return gameMainDataStores.SkillDataStore.CurrentSkillParam(entryNumber);
        }
    }

    public SkillDataParam CommonSkill
    {
        get
        {
            return gameMainDataStores.SkillDataStore.CommonSkillParam(entryNumber);
        }
    }

    public SkillDataParam UniqueSkill
    {
        get
        {
            return gameMainDataStores.SkillDataStore.UniqueSkillParam(entryNumber);
        }
    }

    public int CurrentSkillLevel
    {
        get
        {
            return gameMainDataStores.SkillDataStore.CurrentSkillLevel(entryNumber);
        }
    }
    
    public int CommonSkillLevel
    {
        get
        {
            return gameMainDataStores.SkillDataStore.CommonSkillLevel(entryNumber);
        }
    }
    
    public int UniqueSkillLevel
    {
        get
        {
            return gameMainDataStores.SkillDataStore.UniqueSkillLevel(entryNumber);
        }
    }

    public Skill SelectedSkill
    {
        get
        {
            return gameMainDataStores.SkillDataStore.CurrentSkill(entryNumber);
        }
    }

    public bool CanUse()
    {
        return gameMainDataStores.RuleJudgements.SkillJudgement.CanUse(entryNumber);
    }

    public bool CanUse(Skill skill)
    {
        return gameMainDataStores.RuleJudgements.SkillJudgement.CanUse(entryNumber, skill);
    }

    public void GaugeUse()
    {
        gameMainDataStores.RuleJudgements.SkillJudgement.GaugeUse(entryNumber);
    }

    public void Activate(int activatedId)
    {
        gameMainDataStores.RuleJudgements.SkillJudgement.Activate(entryNumber, activatedId);
    }
    
    public void Finish(int activatedId, bool cancel)
    {
        gameMainDataStores.RuleJudgements.SkillJudgement.Finish(entryNumber, activatedId, cancel);
    }

    public void Dispose()
    {
        gameMainDataStores = null;
    }
}

/// <summary>
/// Reads three rate judgements for one entry on every property access and keeps two factors fixed
/// at 1.0. For example, MultiplyUpRate 1.2 and NonMultiplyRateMax 1.1 with an area rate of 1 give
/// CalculateMove a combined factor of 1.32.
/// </summary>
public class PlayerSpeedRate : IPlayerSpeedRate
{
    private int entryNumber;
    private ISpeedrateMultiplayUpJudgement multiplayUpJudgement;
    private ISpeedrateNonMultiplayUpJudgement nonMultiplayUpJudgement;
    private ISpeedrateNonMultiplayUpJudgement areaEffectSpeedRateJudgement;

    public float NonMultiplyRateMin { get; } = 1.0f;
    public float MultiplyDownRate { get; } = 1.0f;

    public PlayerSpeedRate(int en, IRuleJudgements rj)
    {
        entryNumber = en;
        multiplayUpJudgement = rj.SpeedrateMultiplayUpJudgement;
        nonMultiplayUpJudgement = rj.SpeedrateNonMultiplayUpJudgement;
        areaEffectSpeedRateJudgement = rj.SpeedRateByAreaEffect;
    }

    public float NonMultiplyRateMax
    {
        get
        {
            return nonMultiplayUpJudgement.Value(entryNumber);
        }
    }

    public float MultiplyUpRate
    {
        get
        {
            return multiplayUpJudgement.Value(entryNumber);
        }
    }

    public float SpeedRateByAreaEffect
    {
        get
        {
            return areaEffectSpeedRateJudgement.Value(entryNumber);
        }
    }
}
