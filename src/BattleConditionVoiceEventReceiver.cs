/*
 * Relays IGameUIEvent notifications to the BattleConditionVoice component on the same GameObject.
 * SetEvent subscribes and ResetEvent removes the identical set of handlers and clears the stored
 * event. Most events go straight to voice methods. Character setup, role change and downed-player
 * events pass through local handlers that split their arguments into several voice calls.
 */
using UnityEngine;
using ChaseGame;

public class BattleConditionVoiceEventReceiver : MonoBehaviour, IUIReceiver
{
    // voice
	BattleConditionVoice m_BattleConditionVoice;
	/// <summary>
	/// Lazily caches GetComponent; while the component is absent, each access retries the lookup.
	/// </summary>
	BattleConditionVoice battleConditionVoice
	{
		get
		{
			if (m_BattleConditionVoice == null)
			{
				m_BattleConditionVoice = GetComponent<BattleConditionVoice>();
			}
			return m_BattleConditionVoice;
		}
	}

	IGameUIEvent m_UiEvent;

    public void SetEvent(IGameUIEvent uiEvent)
    {
        Debug.Log(this.GetType() + " SetEvent " + uiEvent);
        m_UiEvent = uiEvent;

		// The voice is resolved once, so every method-group handler below binds to the same
		// instance that ResetEvent later removes.
		var v = battleConditionVoice;
		uiEvent.InitializeCharacters += InitializeCharacters;
        uiEvent.PlayStageName += v.StartCutScene;
        uiEvent.OnChangeRoleStart += OnChangeRoleStart;
        uiEvent.OnChangeRole += OnChangeRole;
        uiEvent.OnChangeRoleEnd += OnChangeRoleEnd;
        uiEvent.OnGameStartReady += v.StartReady;
        uiEvent.OnGameStartGo += v.StartGo;
        uiEvent.OnRoleChangeStartReady += v.OnRoleChangeStartReady;
        uiEvent.OnRoleChangeStartGo += v.OnRoleChangeStartGo;
        uiEvent.OnTimerChange += v.SetTimer;
        uiEvent.OnScoreChange += v.SetTeamScore;
        uiEvent.OnDownPlayer += OnDownPlayer;
        uiEvent.OnResetDownPlayer += v.ResetDownPlayer;
        uiEvent.OnCheckPointStatusChanged += v.SetCheckpoint;
        uiEvent.OnTargetNear += v.SetTargetNear;

        uiEvent.OnDanger += v.SetDanger;
        uiEvent.OnSkillChange += v.SetSkill;
        uiEvent.SetSkillEnough += v.SetSkillEnough;
        uiEvent.SetSkillEnable += v.SetSkillEnable;

        uiEvent.OnGameEnd += v.GameEnd;
    }
	

    public void ResetEvent(IGameUIEvent uiEvent)
    {
		// Removal only matches handlers bound to the same voice instance, so ResetEvent needs the
		// same uiEvent and the same component that SetEvent used.
		var v = battleConditionVoice;
		uiEvent.InitializeCharacters -= InitializeCharacters;
        uiEvent.PlayStageName -= v.StartCutScene;
        uiEvent.OnChangeRoleStart -= OnChangeRoleStart;
        uiEvent.OnChangeRole -= OnChangeRole;
        uiEvent.OnChangeRoleEnd -= OnChangeRoleEnd;
        uiEvent.OnGameStartReady -= v.StartReady;
        uiEvent.OnGameStartGo -= v.StartGo;
        uiEvent.OnRoleChangeStartReady -= v.OnRoleChangeStartReady;
        uiEvent.OnRoleChangeStartGo-= v.OnRoleChangeStartGo;
        uiEvent.OnTimerChange -= v.SetTimer;
        uiEvent.OnScoreChange -= v.SetTeamScore;
        uiEvent.OnDownPlayer -= OnDownPlayer;
        uiEvent.OnResetDownPlayer -= v.ResetDownPlayer;
        uiEvent.OnCheckPointStatusChanged -= v.SetCheckpoint;
        uiEvent.OnTargetNear -= v.SetTargetNear;
        uiEvent.OnDanger -= v.SetDanger;
        uiEvent.OnSkillChange -= v.SetSkill;
        uiEvent.SetSkillEnough -= v.SetSkillEnough;
        uiEvent.SetSkillEnable -= v.SetSkillEnable;
        uiEvent.OnGameEnd -= v.GameEnd;
        m_UiEvent = null;
    }


	void InitializeCharacters(int PlayerInfoID, int PlayerID, int CharaID, string Name, ShogoParam Title, ChaseGame.GameConstants.Role role, int downRemain)
    {
        // Only entry 0 updates the team role and the remaining downs; every entry records its
        // character id.
        if( PlayerInfoID == 0 ){//Playerは0
            battleConditionVoice.SetMyTeamRole(role);
            battleConditionVoice.SetDownRemain(downRemain);
        }
        battleConditionVoice.SetCharaId(PlayerID, PlayerInfoID, CharaID);
	}

    void OnChangeRoleStart(ChaseGame.GameConstants.Role role)
    {
        // Set true here and false in OnChangeRoleEnd, which brackets the role-change scene for the
        // voice.
        battleConditionVoice.SetRoleChangeScene(true);
    }
    void OnChangeRole(ChaseGame.GameConstants.Role role, int downRemain)
    {
        // Updates the remaining downs and the team role together, as InitializeCharacters does for
        // entry 0.
        battleConditionVoice.SetDownRemain(downRemain);
        battleConditionVoice.SetMyTeamRole(role);
    }
    void OnChangeRoleEnd(ChaseGame.GameConstants.Role role)
    {
        battleConditionVoice.SetRoleChangeScene(false);
    }

    void OnDownPlayer(int downPlayerID, int killerPlayerId, int downRemain)
    {
        // Reports the down with its killer before refreshing the remaining-down count.
        battleConditionVoice.DownPlayer(downPlayerID, killerPlayerId);
        battleConditionVoice.SetDownRemain(downRemain);
    }

}
