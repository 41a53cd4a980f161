/*
 * Builds one battle player's per-player objects in its constructor and stores them on the unit,
 * then registers itself as the unit's SyncUseCase. Its use-case properties only read and write the
 * unit's own fields, so a value set through either is seen by both, while the input and audio stay
 * held here. SetUpdateResult passes each step's state-machine output into the unit's Result.
 */
using System;
using UnityEngine;

/// <summary>
/// One player's game handling: its input, body and audio, and its per-player use cases, which the unit
/// holds (this hands on the unit's). The cabinet's player hears itself, the others are
/// heard in 3D. Set unit.CharaId before creating it.
/// </summary>
public class BattlePlayerUnitUseCase : IBattlePlayerUnitUseCase
{
    private IBattlePlayerUnit unit;
    private IChasePlayerAudio audio;

    public BattlePlayerUnitUseCase(IBattlePlayerUnit unit, IGameMainDataStores iGMDS, IChaseBattleInput input)
    {
        this.unit = unit;
        int en = unit.EntryNumber;
        // Audio slots are the entry number plus one: entry 0 uses slot value 1, entry 3 slot value
        // 4.
        var slot = (UJKAudio.SLOT)(en + 1);
        // The choice is made once here; ChangeAudio is the only way to swap it later.
        audio = en == iGMDS.BattleTeamStore.ClientPlayerEntryNumber
            ? new ChasePlayerAudioSelfPlayer { slot = slot, charaId = unit.CharaId }
            : new ChasePlayerAudioOtherPlayer { slot = slot, charaId = unit.CharaId, target = unit.GameObject };
        ChaseBattleInput = input;
        unit.SpeedRate = new PlayerSpeedRate(en, iGMDS.RuleJudgements);
        unit.Dash = new PlayerDash(en, iGMDS.RuleJudgements.DashGauge);
        unit.PlayerSkill = new PlayerSkillUseCase(en, iGMDS);
        // This use case reads the input through a lambda, so it sees whichever input
        // ChaseBattleInput holds when called, including one set later.
        unit.PlayerSkill006 = new PlayerSkill006(() => ChaseBattleInput, iGMDS);
        unit.PlayerAbility = new PlayerAbilityUseCase(en, iGMDS);
        unit.PlayerItem = new PlayerItemUseCase(en, iGMDS);
        unit.KeyPowerCharge = new PlayerKeyPowerChargeUseCase(en, iGMDS);
        unit.GameMainDataStores = iGMDS;
        // Result and ResultApply are two separate objects, not one shared instance.
        unit.Result = new BattlePlayerUnitResult();
        unit.ResultApply = new BattlePlayerUnitResult();
        unit.RunDistance = new BattlePlayerUnitRunDistance();
        unit.SyncUseCase = this;
    }

    public IChaseBattleInput ChaseBattleInput { get; set; }

    public void GetInput(out IChaseBattleInput input, out IChaseCharaBody body)
    {
        input = ChaseBattleInput;
        // The body is read from the unit at each call, not cached.
        body = unit.ChaseCharaBody;
    }

    public IChasePlayerAudio GetAudio() => audio;

    public void ChangeAudio(IChasePlayerAudio iAudio) => audio = iAudio;

    public IPlayerSpeedRate SpeedRate { get => unit.SpeedRate; set => unit.SpeedRate = value; }
    public IPlayerDash Dash { get => unit.Dash; set => unit.Dash = value; }
    public IPlayerSkillUseCase PlayerSkill { get => unit.PlayerSkill; set => unit.PlayerSkill = value; }
    public PlayerSkill006 PlayerSkill006 { get => unit.PlayerSkill006; set => unit.PlayerSkill006 = value; }
    public IPlayerAbilityUseCase PlayerAbility { get => unit.PlayerAbility; set => unit.PlayerAbility = value; }
    public IPlayerItemUseCase PlayerItem { get => unit.PlayerItem; set => unit.PlayerItem = value; }
    public IPlayerKeyPowerChargeUseCase KeyPowerCharge { get => unit.KeyPowerCharge; set => unit.KeyPowerCharge = value; }

    /// <summary>The state machine's output of this step becomes the unit's result, which its fixed step applies.</summary>
    public void SetUpdateResult(int stateNumber, int sequenceNumber, int emoteId, Vector3 velocity, Quaternion rotation, float run,
        float height, bool isPhysicsInvalid)
    {
        unit.Result.SetUpdateResult(stateNumber, sequenceNumber, emoteId, velocity, rotation, run, height, isPhysicsInvalid);
    }

    public Action<int, int, int> SyncStateChange { get; set; }
}
