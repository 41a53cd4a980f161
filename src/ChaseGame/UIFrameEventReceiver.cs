/*
 * Connects the scene's in-game UI components to the events of an IGameUIEvent source so that each
 * component reacts to game state changes. SetEvent stores the source and subscribes component
 * methods and three private handlers, and ResetEvent removes the same subscriptions and then
 * clears the stored source. The private handlers act only on events for the player whose id the
 * source maps to info id 0, and forward to the own-player info panel, the score display or the
 * item UI. Those handlers read the stored source, so they rely on SetEvent having run first.
 * Several events fan out to many components; for example, OnChangeRole reaches the frame, minimap,
 * skill gauge, skill switch, chat and tamashii count.
 */
using UnityEngine;


namespace ChaseGame
{
    /// <summary>
    /// GameUIMain内にあるUI部品を指定して、GameUIMainのイベントに対する処理を登録する<br/>
    /// それぞれの部品が状態に応じて必要な処理を行う
    /// </summary>
    public class UIFrameEventReceiver
        : MonoBehaviour
        , IUIReceiver
    {
        /// <summary>
        /// Event source saved by SetEvent so the private handlers below can call GetPlayerInfoId;
        /// it is null before SetEvent and after ResetEvent.
        /// </summary>
        private IGameUIEvent gameuiEvent = null;

        /// <summary>
        /// These inspector-assigned components, and the frame's scoreUI, uiMiniMap, uiSakasamaInfo
        /// and myPlayerInfo members, are used by SetEvent, ResetEvent and the handlers with no null
        /// checks, so they must all be assigned before SetEvent runs.
        /// </summary>
        [SerializeField] private UIFrame uiFrame = null;
        [SerializeField] private UISkillGauge uiSkillGauge = null;
        [SerializeField] private UIChat uiChat = null;
        [SerializeField] private UISkillSwitch uiSkillSwitch = null;
        [SerializeField] private UITamashiiCount uiTamashii = null;
        [SerializeField] private UIItem uiItem = null;
        [SerializeField] private UIOverTime uiOverTime = null;

        /// <summary>
        /// GameUIMainのイベントに対する処理を登録する
        /// </summary>
        /// <param name="e">GameUIのイベント</param>
        public void SetEvent(IGameUIEvent e)
        {
            // Stored before any subscription, so the private handlers can already reach the source
            // if an event fires right after they are added.
            gameuiEvent = e;

            // Logs the receiver type, the source and the frame reference, which shows in the log
            // whether uiFrame was assigned when wiring started.
            Debug.Log($"{GetType()} SetEvent({e}) {uiFrame}");

            // InitializeVoid
            e.InitializeVoid += uiFrame.Init;
            // InitializeCharacters
            e.InitializeCharacters += uiFrame.InitPlayerInfo;
            // OnUiEnter
            e.OnUiEnter += uiFrame.UiEnter;

            // OnChangeRoleStart
            e.OnChangeRoleStart += uiFrame.OnChangeRoleStart;
            // OnChangeRole
            e.OnChangeRole += uiFrame.OnRoleChangeHidden;
            // OnChangeRoleEnd
            e.OnChangeRoleEnd += uiFrame.OnChangeRoleEnd;
            // OnChangeRoleFinished
            e.OnChangeRoleFinished += uiFrame.OnChangeRoleFinished;
            // OnScoreChange
            e.OnScoreChange += uiFrame.scoreUI.SetTeamScore;
            // OnTimerChange
            e.OnTimerChange += uiFrame.SetTimer;
            // OnKeyPowerChangePlayer
            e.OnKeyPowerChangePlayer += OnKeyPowerChange;
            // PlayCheckPointBalloon
            e.PlayCheckPointBalloon += uiFrame.PlayCheckFukidashi;
            // OnSkillActivate
            e.OnSkillActivate += uiFrame.PlaySkillFukidashi;
            //キーパラメーター変更通知
            e.OnKeyPowerChangePlayer += OnKeyPowerChangePlayer;
            //スコア変更通知
            e.OnScoreChange += uiFrame.OnScoreChange;
            // OnBuffChange
            e.OnBuffChange += this.uiFrame.SetBuffIcon;
            //開始演出準備
            e.OnGameStartReady += uiFrame.OnGameStartReady;
            // OnGameStartGo also gets the minimap and chat handlers further down; a multicast
            // delegate calls its handlers in the order they were added, so the frame reacts first,
            // then the minimap, then chat.
            e.OnGameStartGo += uiFrame.OnGameStartGo;
            // OnRecoveryPlayer
            e.OnRecoveryPlayer += uiFrame.OnRecoveryPlayer;
            // InitializeCharacters
            e.InitializeCharacters += this.uiFrame.uiMiniMap.InitializeCharacters;
            // InitChargePointMiniMap
            e.InitChargePointMiniMap += this.uiFrame.uiMiniMap.InitChargePoint;
            // SetChargePointMiniMapMode
            e.SetChargePointMiniMapMode += this.uiFrame.uiMiniMap.SetChargePointColor;
            // InitStageStatus
            e.InitStageStatus += this.uiFrame.uiMiniMap.SetStageStatus;
            // InitPlayerMiniMap
            e.InitPlayerMiniMap += this.uiFrame.uiMiniMap.InitPlayer;
            // OnGameStartGo
            e.OnGameStartGo += this.uiFrame.uiMiniMap.OnGameStartGo;
            // SetPlayerPositionMiniMap
            e.SetPlayerPositionMiniMap += this.uiFrame.uiMiniMap.SetPlayerPosition;
            // SetPlayerMiniMapIconVisible
            e.SetPlayerMiniMapIconVisible += this.uiFrame.uiMiniMap.SetVisible;
            // OnChangeRole
            e.OnChangeRole += this.uiFrame.uiMiniMap.OnRoleChange;
            // OnChangeRoleEnd
            e.OnChangeRoleEnd += this.uiFrame.uiMiniMap.OnRoleChangeEnd;
            // OnDownPlayer
            e.OnDownPlayer += this.uiFrame.uiMiniMap.OnDownPlayer;
            // OnRecoveryPlayer
            e.OnRecoveryPlayer += this.uiFrame.uiMiniMap.OnRecoveryPlayer;
            // PlayStageName
            e.PlayStageName += this.uiFrame.uiMiniMap.InitStage;
            // The goal cut scene and game end also reach the skill gauge, the item UI and, for the
            // cut scene only, the overtime display; the frame is subscribed first of these.
            e.OnGoalCutScene += this.uiFrame.OnGoalCutScene;
            // OnGameEnd and OnGoalCutScene both call DisableSkillOkBalloon below, so the
            // skill-ready balloon is turned off at either point.
            e.OnGameEnd += this.uiFrame.OnGameEnd;

            // InitializeCharacters
            e.InitializeCharacters += uiSkillGauge.InitializeCharacters;
            // InitializeMyPlayerDetail
            e.InitializeMyPlayerDetail += uiSkillGauge.InitializeMyPlayerDetail;

            // OnChangeRoleStart
            e.OnChangeRoleStart += uiSkillGauge.OnChangeRoleStart;
            // OnChangeRole
            e.OnChangeRole += uiSkillGauge.OnChangeRole;
            // OnChangeRoleFinished
            e.OnChangeRoleFinished += uiSkillGauge.OnChangeRoleFinished;

            // OnSkillChange
            e.OnSkillChange += uiSkillGauge.OnSkillChange;

            // SetSkillEnable
            e.SetSkillEnable += uiSkillGauge.SetSkillEnable;
            // SetSkillEnough
            e.SetSkillEnough += uiSkillGauge.SetSkillEnough;
            // SetSkillGauge
            e.SetSkillGauge += uiSkillGauge.SetSkillGauge;
            // OnGoalCutScene
            e.OnGoalCutScene += uiSkillGauge.DisableSkillOkBalloon;
            // OnGameEnd
            e.OnGameEnd += uiSkillGauge.DisableSkillOkBalloon;

            // InitializeCharacters
            e.InitializeCharacters += uiSkillSwitch.InitializeCharacters;
            // InitializeMyPlayerDetail
            e.InitializeMyPlayerDetail += uiSkillSwitch.InitializeMyPlayerDetail;

            // OnSkillChange
            e.OnSkillChange += uiSkillSwitch.SkillSwitchChange;
            // OnDownPlayer
            e.OnDownPlayer += uiSkillSwitch.OnDownPlayer;
            // OnChangeRole
            e.OnChangeRole += uiSkillSwitch.OnChangeRole;

            // SetSkillEnable
            e.SetSkillEnable += uiSkillSwitch.SkillSwitchEnable;

            // InitializeCharacters
            e.InitializeCharacters += uiChat.InitializeCharacters;
            // InitializeMyPlayerDetail
            e.InitializeMyPlayerDetail += uiChat.InitializeMyPlayerDetail;
            // OnGameStartGo
            e.OnGameStartGo += uiChat.OnGameStartGo;
            // OnChangeRole
            e.OnChangeRole += uiChat.OnChangeRole;
            // FinalizeVoid
            e.FinalizeVoid += uiChat.ChatFinalize;

            // The tamashii count follows character setup, role changes and downed players, and is
            // limited separately by the rule-status event at the end of this method.
            e.InitializeCharacters += this.uiTamashii.InitializeCharacters;
            // OnChangeRole already has frame, minimap, skill gauge, skill switch and chat
            // handlers; this adds the sixth, and it runs last.
            e.OnChangeRole += this.uiTamashii.OnChangeRole;
            // A downed player also updates the minimap and the skill switch, which were added
            // earlier and so run before this one.
            e.OnDownPlayer += this.uiTamashii.OnDownPlayer;
            // アイテムセットで進めたいのでInitializeCharacters含めておきます
            e.InitializeCharacters += this.uiItem.InitializeCharacters;
            // OnPlayerGetItem
            e.OnPlayerGetItem += this.OnPlayerGetItem;
            // OnChangeRoleStart
            e.OnChangeRoleStart += uiItem.OnChangeRoleStart;
            // OnChangeRoleFinished
            e.OnChangeRoleFinished += uiItem.OnChangeRoleFinished;
            // OnGameStartReady
            e.OnGameStartReady += uiItem.OnGameStartReady;
            // OnGoalCutScene
            e.OnGoalCutScene += uiItem.OnGoalCutScene;
            // OnGameEnd
            e.OnGameEnd += uiItem.OnGameEnd;

            // OnIntoOverTime
            e.OnIntoOverTime += this.uiOverTime.OnIntoOverTime;
            // OnIntoSuddenDeath
            e.OnIntoSuddenDeath += this.uiOverTime.OnIntoOverTime;
            // OnGoalCutScene
            e.OnGoalCutScene += this.uiOverTime.OnGoalCutScene;

            //サカサマ
            e.OnChangeSakasamaRuleStatus += this.uiFrame.uiSakasamaInfo.ChangeSakasamaRuleStatus;
            // The rule-status change fans out to five handlers in this order: the frame's info
            // panel, the minimap, the skill gauge, the skill switch and the tamashii count.
            e.OnChangeSakasamaRuleStatus += this.uiFrame.uiMiniMap.SakasamaRuleDisableMinimap;
            e.OnChangeSakasamaRuleStatus += this.uiSkillGauge.SakasamaRuleDisableSkill;
            e.OnChangeSakasamaRuleStatus += this.uiSkillSwitch.SakasamaRuleDisableSkill;
            e.OnChangeSakasamaRuleStatus += this.uiTamashii.SakasamaRuleLimitTamashii; ;
        }

        /// <summary>
        /// GameUIMainのイベントに対する処理を解除する<br/>
        /// SetEvent()する前に呼ばれる
        /// </summary>
        /// <param name="e">GameUIのイベント</param>
        public void ResetEvent(IGameUIEvent e)
        {
            // InitializeVoid
            e.InitializeVoid -= uiFrame.Init;
            // InitializeCharacters
            e.InitializeCharacters -= uiFrame.InitPlayerInfo;
            // Removal order does not have to match subscription order, because each removal names
            // its own handler; this minimap OnGameStartGo handler is removed here even though it
            // was added later in SetEvent.
            e.OnGameStartGo -= this.uiFrame.uiMiniMap.OnGameStartGo;
            // OnUiEnter
            e.OnUiEnter -= uiFrame.UiEnter;

            // OnChangeRoleStart
            e.OnChangeRoleStart -= uiFrame.OnChangeRoleStart;
            // OnChangeRole
            e.OnChangeRole -= uiFrame.OnRoleChangeHidden;
            // OnChangeRoleEnd
            e.OnChangeRoleEnd -= uiFrame.OnChangeRoleEnd;
            // OnChangeRoleFinished
            e.OnChangeRoleFinished -= uiFrame.OnChangeRoleFinished;
            // OnScoreChange
            e.OnScoreChange -= uiFrame.scoreUI.SetTeamScore;
            // OnKeyPowerChangePlayer
            e.OnKeyPowerChangePlayer -= OnKeyPowerChange;
            // OnTimerChange
            e.OnTimerChange -= uiFrame.SetTimer;
            // PlayCheckPointBalloon
            e.PlayCheckPointBalloon -= uiFrame.PlayCheckFukidashi;
            // OnSkillActivate
            e.OnSkillActivate -= uiFrame.PlaySkillFukidashi;
            //スコア変更通知
            e.OnScoreChange -= uiFrame.OnScoreChange;
            //キーパラメーター変更通知
            e.OnKeyPowerChangePlayer -= OnKeyPowerChangePlayer;
            // OnBuffChange
            e.OnBuffChange -= uiFrame.SetBuffIcon;
            //開始演出準備
            e.OnGameStartReady -= this.uiFrame.OnGameStartReady;
            // Removes only the frame's start handler; the minimap's handler for the same event was
            // removed above, and chat's is removed with the chat group below.
            e.OnGameStartGo -= this.uiFrame.OnGameStartGo;
            // OnRecoveryPlayer
            e.OnRecoveryPlayer -= uiFrame.OnRecoveryPlayer;
            // InitializeCharacters
            e.InitializeCharacters -= this.uiFrame.uiMiniMap.InitializeCharacters;
            // InitChargePointMiniMap
            e.InitChargePointMiniMap -= this.uiFrame.uiMiniMap.InitChargePoint;
            // SetChargePointMiniMapMode
            e.SetChargePointMiniMapMode -= this.uiFrame.uiMiniMap.SetChargePointColor;
            // InitStageStatus
            e.InitStageStatus -= this.uiFrame.uiMiniMap.SetStageStatus;
            // InitPlayerMiniMap
            e.InitPlayerMiniMap -= this.uiFrame.uiMiniMap.InitPlayer;
            // SetPlayerPositionMiniMap
            e.SetPlayerPositionMiniMap -= this.uiFrame.uiMiniMap.SetPlayerPosition;
            // SetPlayerMiniMapIconVisible
            e.SetPlayerMiniMapIconVisible -= this.uiFrame.uiMiniMap.SetVisible;
            // OnChangeRole
            e.OnChangeRole -= this.uiFrame.uiMiniMap.OnRoleChange;
            // OnChangeRoleEnd
            e.OnChangeRoleEnd -= this.uiFrame.uiMiniMap.OnRoleChangeEnd;
            // OnDownPlayer
            e.OnDownPlayer -= this.uiFrame.uiMiniMap.OnDownPlayer;
            // OnRecoveryPlayer
            e.OnRecoveryPlayer -= this.uiFrame.uiMiniMap.OnRecoveryPlayer;
            // PlayStageName
            e.PlayStageName -= this.uiFrame.uiMiniMap.InitStage;
            // Each += in SetEvent has a matching -= in this method, so calling ResetEvent before
            // SetEvent on the same source keeps handlers from being registered twice.
            e.OnGoalCutScene -= this.uiFrame.OnGoalCutScene;
            // Removes the frame's game-end handler; the skill gauge and item UI handlers for the
            // same event are removed in their own groups.
            e.OnGameEnd -= this.uiFrame.OnGameEnd;

            // InitializeCharacters
            e.InitializeCharacters -= uiSkillGauge.InitializeCharacters;
            // InitializeMyPlayerDetail
            e.InitializeMyPlayerDetail -= uiSkillGauge.InitializeMyPlayerDetail;

            // OnChangeRoleStart
            e.OnChangeRoleStart -= uiSkillGauge.OnChangeRoleStart;
            // OnChangeRole
            e.OnChangeRole -= uiSkillGauge.OnChangeRole;
            // OnChangeRoleFinished
            e.OnChangeRoleFinished -= uiSkillGauge.OnChangeRoleFinished;

            // OnSkillChange
            e.OnSkillChange -= uiSkillGauge.OnSkillChange;

            // SetSkillEnable
            e.SetSkillEnable -= uiSkillGauge.SetSkillEnable;
            // SetSkillEnough
            e.SetSkillEnough -= uiSkillGauge.SetSkillEnough;
            // SetSkillGauge
            e.SetSkillGauge -= uiSkillGauge.SetSkillGauge;
            // OnGoalCutScene
            e.OnGoalCutScene -= uiSkillGauge.DisableSkillOkBalloon;
            // OnGameEnd
            e.OnGameEnd -= uiSkillGauge.DisableSkillOkBalloon;

            // InitializeMyPlayerDetail
            e.InitializeMyPlayerDetail -= uiChat.InitializeMyPlayerDetail;
            // InitializeCharacters
            e.InitializeCharacters -= uiChat.InitializeCharacters;
            // OnGameStartGo
            e.OnGameStartGo -= uiChat.OnGameStartGo;
            // OnChangeRole
            e.OnChangeRole -= uiChat.OnChangeRole;
            // FinalizeVoid
            e.FinalizeVoid -= uiChat.ChatFinalize;


            // InitializeCharacters
            e.InitializeCharacters -= uiSkillSwitch.InitializeCharacters;
            // InitializeMyPlayerDetail
            e.InitializeMyPlayerDetail -= uiSkillSwitch.InitializeMyPlayerDetail;

            // OnSkillChange
            e.OnSkillChange -= uiSkillSwitch.SkillSwitchChange;
            // OnDownPlayer
            e.OnDownPlayer -= uiSkillSwitch.OnDownPlayer;
            // OnChangeRole
            e.OnChangeRole -= uiSkillSwitch.OnChangeRole;
            // SetSkillEnable
            e.SetSkillEnable -= uiSkillSwitch.SkillSwitchEnable;


            // InitializeCharacters
            e.InitializeCharacters -= this.uiTamashii.InitializeCharacters;
            // OnChangeRole
            e.OnChangeRole -= this.uiTamashii.OnChangeRole;
            // OnDownPlayer
            e.OnDownPlayer -= this.uiTamashii.OnDownPlayer;

            // The private item handler reads gameuiEvent, so it is removed before the field is
            // cleared at the end of this method.
            e.OnPlayerGetItem -= this.OnPlayerGetItem;
            e.InitializeCharacters -= this.uiItem.InitializeCharacters;
            e.OnChangeRoleStart -= uiItem.OnChangeRoleStart;
            e.OnChangeRoleFinished -= uiItem.OnChangeRoleFinished;
            // The item UI is removed from both game-start-ready and the two end events, mirroring
            // the five item subscriptions in SetEvent.
            e.OnGameStartReady -= uiItem.OnGameStartReady;
            e.OnGoalCutScene -= uiItem.OnGoalCutScene;
            e.OnGameEnd -= uiItem.OnGameEnd;

            // Overtime and sudden death share the same OnIntoOverTime handler, so it has to be
            // removed from both events.
            e.OnIntoOverTime -= this.uiOverTime.OnIntoOverTime;
            e.OnIntoSuddenDeath -= this.uiOverTime.OnIntoOverTime;
            // The overtime display had three subscriptions, and this removes the last of them.
            e.OnGoalCutScene -= this.uiOverTime.OnGoalCutScene;

            // サカサマ
            e.OnChangeSakasamaRuleStatus -= this.uiFrame.uiSakasamaInfo.ChangeSakasamaRuleStatus;
            // Removes the minimap, skill gauge, skill switch and tamashii rule handlers that pair
            // with the five additions at the end of SetEvent.
            e.OnChangeSakasamaRuleStatus -= this.uiFrame.uiMiniMap.SakasamaRuleDisableMinimap;
            e.OnChangeSakasamaRuleStatus -= this.uiSkillGauge.SakasamaRuleDisableSkill;
            e.OnChangeSakasamaRuleStatus -= this.uiSkillSwitch.SakasamaRuleDisableSkill;
            e.OnChangeSakasamaRuleStatus -= this.uiTamashii.SakasamaRuleLimitTamashii; ;
            // Cleared last, after every handler that reads it has been removed from this source.
            this.gameuiEvent = null;
        }

        /// <summary>
        /// Subscribed to OnKeyPowerChangePlayer ahead of OnKeyPowerChangePlayer below, so when that
        /// event fires the key power display updates before the score.
        /// </summary>
        private void OnKeyPowerChange(int playerID, int power)
        {
            // MyPlayerかどうか
            if (this.gameuiEvent.GetPlayerInfoId(playerID) != 0)
            {
                // Any player whose info id is not 0 is ignored; for example, an id that maps to
                // info id 2 returns here and nothing changes.
                return;
            }

            // Only the own-player panel shows key power, so the value is passed through unchanged.
            this.uiFrame.myPlayerInfo.SetKeyPower(power);
        }

        /// <summary>
        /// Handles the same key power event as OnKeyPowerChange, but passes the value on as the own
        /// player's score.
        /// </summary>
        private void OnKeyPowerChangePlayer(int playerId, int power)
        {
            // Uses the same info-id-0 filter as the other handlers, so events for other players
            // leave the score display unchanged.
            if (this.gameuiEvent.GetPlayerInfoId(playerId) != 0)
            {
                return;
            }

            // The power value goes to OnChangeMyScore as is, with no conversion.
            this.uiFrame.OnChangeMyScore(power);
        }

        /// <summary>
        /// Shows an item that the own player has picked up; pickups by other players are dropped by
        /// the filter below.
        /// </summary>
        private void OnPlayerGetItem(int playerId, int ItemId)
        {
            if (this.gameuiEvent.GetPlayerInfoId(playerId) != 0)
            {
                // Returning here skips both updates below, so the panel and the icon stay on the
                // same item.
                return;
            }

            // The item name on the own-player panel is set before the icon in the item UI; both
            // take the same ItemId.
            this.uiFrame.myPlayerInfo.SetItemName(ItemId);
            // The item UI gets only the id and picks its own icon from it.
            this.uiItem.ItemSetIcon(ItemId);
        }
    }
}
