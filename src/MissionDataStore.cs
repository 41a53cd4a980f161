/*
 * Counts this client's battle actions toward missions. It listens to events from the game-main
 * stores and calls AddMissionTypeCount on the shared mission data. The constructor subscribes to
 * key power, skill, item, escape, down, chat, shutter and timer events. Dispose removes the same
 * handlers, so counting goes on until it is called. Event-based actions add one per event for the
 * client's own entry number once the phase is Normal or later. Charge, warp and big-jump totals
 * are polled on each timer change instead, and only their change since the last poll is added. A
 * chat counts at most once per instance.
 */
using ChaseGame.UserData;
using UnityEngine;

/// <summary>
/// ミッションリソースを格納します。
/// </summary>
public class MissionDataStore : IMissionDataStore{
    // リソースを格納する変数
    private IGameMainDataStores gameMainDataStores;

    /// <summary>
    /// These hold the last polled totals for this client. They start at 0, so the first poll at
    /// Normal or later adds everything gathered so far: if the charge total is already 3, then 3 is
    /// added.
    /// </summary>
    private int chargeCount;
    private int warpCount;
    private int bigJumpCount;

    /// <summary>
    /// Set by the first chat, after which later chats add nothing for the life of this instance.
    /// </summary>
    private bool isUsedChat;

    public MissionDataStore(IGameMainDataStores iGMDS){
        this.gameMainDataStores = iGMDS;

        // ミッション判定用のイベントに登録する
        this.gameMainDataStores.PlayerKeyPowerStore.OnGetKeyPower += judgeGetKeyPowerCount;
        this.gameMainDataStores.SkillDataStore.OnPlaySkill += JudgeUseSkillCount;
        this.gameMainDataStores.ItemDataStore.OnUseItem += JudgeUseItemCount;
        this.gameMainDataStores.EscapeButtonStore.OnEscapeEnter += JudgeGoExitCount;
        this.gameMainDataStores.BattleTeamStore.OnDown += JudgeKillEnemyCount;
        this.gameMainDataStores.ChatStore.OnBattleChat += JudgeUseChat;

        // Only shutters in the list at construction time get the handler; a null list means no
        // shutter counting.
        if (this.gameMainDataStores.ShutterStore.SwitchedShutters != null) {
            foreach (var shutter in this.gameMainDataStores.ShutterStore.SwitchedShutters) {
                shutter.OnStateChange += JudgeUseShutterCount;
            }
        }

        // battletimerに登録すると時間が経ったらイベントを発火させることが出来る
        this.gameMainDataStores.BattleTimerStore.OnServerChangeTimeLeft += OnChangeTimeLeft;
        this.gameMainDataStores.BattleTimerStore.OnClientChangeTimeLeft += OnChangeTimeLeft;
    }

    /// <summary>
    /// time is passed along, but none of the three polls reads it.
    /// </summary>
    private void OnChangeTimeLeft(int time) {
        JudgeChargePowerCount(time);
        JudgeJumpPointCount(time);
        JudgeUseWarpPointCount(time);
    }

    private void judgeGetKeyPowerCount(int entryNumber){
        // ゲームメイン画面中にパワーを取得した、かつ操作する人の場合
        if (gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.Normal && entryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber) {
            ChaseGame.UserData.XrpcDataManager.Instance.MissionData.AddMissionTypeCount(ChaseGame.MissionParam.MISSION_TYPE.GET_KEYPOWER);
        }
    }

    private void JudgeUseSkillCount(int entryNumber, int skillId){
        // ゲームメイン画面中にスキルを使用した、かつ操作する人の場合
        if (gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.Normal && entryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber) {
            ChaseGame.UserData.XrpcDataManager.Instance.MissionData.AddMissionTypeCount(ChaseGame.MissionParam.MISSION_TYPE.USE_SKILL);
        }
    }

    private void JudgeUseItemCount(int entryNumber, int itemId){
        // ゲームメイン画面中にアイテムを使用した、かつ操作する人の場合
        if (gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.Normal && entryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber) {
            ChaseGame.UserData.XrpcDataManager.Instance.MissionData.AddMissionTypeCount(ChaseGame.MissionParam.MISSION_TYPE.USE_ITEM);
        }
    }

    private void JudgeGoExitCount(int entryNumber) {
        // ゲームメイン画面中に出口に入った、かつ操作する人の場合
        if (gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.Normal && entryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber) {
            ChaseGame.UserData.XrpcDataManager.Instance.MissionData.AddMissionTypeCount(ChaseGame.MissionParam.MISSION_TYPE.GO_EXIT);
        }
    }

    private void JudgeChargePowerCount(int time){
        if (gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.Normal) {
            // パワーを充填した数
            var currentCount = gameMainDataStores.MasterKeyStore.ServerTotalCharge(gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber);
            // Only a rise is added. If the total goes from 5 to 7, 2 is added and chargeCount
            // becomes 7; an equal or lower total leaves chargeCount unchanged.
            if (currentCount - chargeCount <= 0) {return;}
            ChaseGame.UserData.XrpcDataManager.Instance.MissionData.AddMissionTypeCount(ChaseGame.MissionParam.MISSION_TYPE.CHARGE_POWER, currentCount - chargeCount);
            chargeCount = currentCount;
        }
    }

    private void JudgeKillEnemyCount(int killerEntryNumber, int entryNumber, int downCountRemain) {
        // ゲームメイン画面中に敵を倒した、かつ操作する人の場合
        if (gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.Normal && killerEntryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber)  {
            ChaseGame.UserData.XrpcDataManager.Instance.MissionData.AddMissionTypeCount(ChaseGame.MissionParam.MISSION_TYPE.KILL_ENEMY);
        }
    }

    private void JudgeUseWarpPointCount(int time) {
        if (gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.Normal) {
            // ワープポイントを使用した回数
            var currentCount = gameMainDataStores.WarpPointMlapiStore.WarpedCount(gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber);
            // Any change is recorded here, in either direction. A rise from 4 to 6 adds 2 and
            // stores 6; a total of 2 after 4 passes -2 and stores 2.
            if (warpCount != currentCount) {
                ChaseGame.UserData.XrpcDataManager.Instance.MissionData.AddMissionTypeCount(ChaseGame.MissionParam.MISSION_TYPE.USE_WARPPOINT, currentCount - warpCount);
                warpCount = currentCount;
            }
        }
    }

    private void JudgeJumpPointCount(int time) {
        if (gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.Normal) {
            // ジャンプポイントを使用した回数
            var currentCount = gameMainDataStores.BigJumpPointStore.ServerBigJumpCount(gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber);
            // Follows the same difference rule as the warp count, using the server's big-jump
            // total for this client.
            if (bigJumpCount != currentCount) {
                ChaseGame.UserData.XrpcDataManager.Instance.MissionData.AddMissionTypeCount(ChaseGame.MissionParam.MISSION_TYPE.USE_JUMPPOINT, currentCount - bigJumpCount);
                bigJumpCount = currentCount;
            }
        }
    }

    private void JudgeUseShutterCount(ISwitchedShutter shutter, ISwitchedShutter.State before, ISwitchedShutter.State after, int entryNumber) {
        // Counts a state change only when the new state is Closed and the client caused it;
        // changes to any other state add nothing.
        if (gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.Normal && after == ISwitchedShutter.State.Closed && entryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber) {
            ChaseGame.UserData.XrpcDataManager.Instance.MissionData.AddMissionTypeCount(ChaseGame.MissionParam.MISSION_TYPE.USE_SHUTTER);
        }
    }

    /// <summary>
    /// Not subscribed to any event; a caller invokes it when a skill switch is approved. It has no
    /// entry-number check, so each call at Normal or later adds one.
    /// </summary>
    public void JudgeSwitchSkill() {
        // スキル変更を承認した場合
        if (gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.Normal) {
            ChaseGame.UserData.XrpcDataManager.Instance.MissionData.AddMissionTypeCount(ChaseGame.MissionParam.MISSION_TYPE.SWITCH_SKILL);
        }
    }

    private void JudgeUseChat(int entryNumber, int chatId) {
        var phase = gameMainDataStores.PhaseStore.Phase;
        // No phase condition applies here, so a chat before Normal still counts toward the
        // mission.
        if (entryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber && !isUsedChat) {
            XrpcDataManager.Instance.MissionData.AddMissionTypeCount(ChaseGame.MissionParam.MISSION_TYPE.USE_CHAT);
            isUsedChat = true;
        }
    }

    /// <summary>
    /// リソースを破棄する。
    /// </summary>
    public void Dispose() {
        // イベントを解除する
        this.gameMainDataStores.PlayerKeyPowerStore.OnGetKeyPower -= judgeGetKeyPowerCount;
        // Each removal pairs with a subscription in the constructor; a handler left attached would
        // keep adding mission counts after disposal.
        this.gameMainDataStores.SkillDataStore.OnPlaySkill -= JudgeUseSkillCount;
        this.gameMainDataStores.ItemDataStore.OnUseItem -= JudgeUseItemCount;
        this.gameMainDataStores.EscapeButtonStore.OnEscapeEnter -= JudgeGoExitCount;
        this.gameMainDataStores.BattleTeamStore.OnDown -= JudgeKillEnemyCount;
        this.gameMainDataStores.ChatStore.OnBattleChat -= JudgeUseChat;

        // シャッターが構築している場合
        if (this.gameMainDataStores.ShutterStore.SwitchedShutters != null) {
            foreach (var shutter in this.gameMainDataStores.ShutterStore.SwitchedShutters) {
                shutter.OnStateChange -= JudgeUseShutterCount;
            }
        }

        // battletimerへの登録を解除する
        this.gameMainDataStores.BattleTimerStore.OnServerChangeTimeLeft -= OnChangeTimeLeft;
        this.gameMainDataStores.BattleTimerStore.OnClientChangeTimeLeft -= OnChangeTimeLeft;
    }
}
