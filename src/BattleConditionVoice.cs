/*
 * Collects match state pushed in through the public setters into the status of one shared BcvCore.
 * Each frame after StartGo, it lets a fixed list of BcvBehaviour objects read that status and
 * choose which voices to play. The constructor hands the same core to every behaviour. StartGo
 * calls GameStart on each behaviour once and then enables Update, and GameEnd stops all further
 * per-frame work. Start, ready and overtime calls go straight to the core. Checkpoint events pile
 * up between frames and are cleared at the end of each Update, so behaviours only see events
 * raised since the previous frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using ChaseGame;


public partial class BattleConditionVoice : MonoBehaviour
{
	/// <summary>
	/// Set by the first StartGo; until then Update returns at once, so setters called earlier only
	/// fill in the status.
	/// </summary>
	bool m_Started;

	BcvCore m_Core = new BcvCore();

	/// <summary>
	/// Update runs these in this order every frame, and all of them share m_Core through the
	/// constructor.
	/// </summary>
	List<BcvBehaviour> m_BehaviourList = new List<BcvBehaviour>()
	{
		new BcvTime(),
		new BcvScoreReach(),

		new BcvMyPlayerKillContinue(),

		new BcvDownRemain(),
		new BcvTargetNear(),	// 敵襲来
		new BcvDanger(),		// 自分襲来

		new BcvSkill(),
		new BcvKillDown(),
	};

	/// <summary>
	/// Runs when the component is created, so every behaviour has its Core before Start, StartGo or
	/// Update touch it.
	/// </summary>
	BattleConditionVoice()
	{
		foreach( var b in m_BehaviourList )
		{
			b.Core = m_Core;
		}
	}

	void Start()
	{
		// 自動切り替え設定監視
		skillSetting = FindObjectOfType<SkillChangeSetting>();
		if( skillSetting != null )
		{
			skillSetting.ChangeAutoChangeSkill += SetAutoChangeSkill;
			SetAutoChangeSkill( skillSetting.AutoChangeSkill );
			// Seeding the previous value with the current one keeps BcvSkill from treating the
			// initial setting as a switch.
			m_Core.status.m_IsPrevEnableAutoSkillChangeSetting = skillSetting.AutoChangeSkill;
		}
	}

	void OnDestroy()
	{
		// 解除
		if( skillSetting != null )
		{
			// Unsubscribing stops the setting object from calling into this component after it is
			// destroyed.
			skillSetting.ChangeAutoChangeSkill -= SetAutoChangeSkill;
		}

		foreach( var b in m_BehaviourList )
		{
			b.Destroy();
		}
		m_BehaviourList.Clear();
	}

	// 外部から呼ばれる

	SkillChangeSetting skillSetting;
	void SetAutoChangeSkill( bool isEnable )
	{
		m_Core.status.m_IsEnableAutoSkillChangeSetting = isEnable;
	}

	void Update()
	{
		if( ! m_Started ) { return; }

		if( m_Core.status.m_GameEnd ) { return; }

		m_Core.UpdateVox();

		// フレーム処理
		foreach( var behaviour in m_BehaviourList )
		{
			behaviour.Update();
		}

		// チェックポイントのフラグ
		m_Core.status.m_CheckpointEventList.Clear();
	}

	public void StartCutScene( string a )
	{
		Debug.Log( $"{GetType()} Ready" );
		m_Core.PlaySysVox( BcvCore.PRIORITY.NORMAL, "W_START1" );
	}
	public void StartReady()
	{
		Debug.Log( $"{GetType()} Ready" );
		m_Core.PlaySysVox( BcvCore.PRIORITY.NORMAL, "W_READYGO1" );
	}
	public void StartGo()
	{
		Debug.Log( $"{GetType()} Go" );

		// Guards against a second StartGo running GameStart on every behaviour again; the voice
		// still plays each time.
		if( ! m_Started )
		{
			foreach( var behaviour in m_BehaviourList ) { behaviour.GameStart( m_Core ); }
			m_Started = true;
		}

		m_Core.PlaySysVox( BcvCore.PRIORITY.NORMAL, "W_READYGO2" );
	}

	public void OnRoleChangeStartReady( GameConstants.Role newRole )
	{
		m_Core.PlaySysVox( BcvCore.PRIORITY.NORMAL, "W_READYGO1" );
	}
	public void OnRoleChangeStartGo( GameConstants.Role newRole )
	{
		m_Core.PlaySysVox( BcvCore.PRIORITY.NORMAL, "W_READYGO2" );
	}
	public void GameEnd( GameConstants.WINTYPE winType, GameConstants.SETTLETYPE settleType )
	{
		m_Core.status.m_GameEnd = true;
		// An overtime draw and any overtime time-up play the same line; other settle types end
		// with no voice here.
		if( settleType == GameConstants.SETTLETYPE.OVERTIME_DRAW && winType == GameConstants.WINTYPE.DRAW )
		{
			m_Core.PlaySysVox( BcvCore.PRIORITY.NORMAL, "W_EXTEND2" );
		}
		else if( settleType == GameConstants.SETTLETYPE.OVERTIME_TIMEUP )
		{
			m_Core.PlaySysVox( BcvCore.PRIORITY.NORMAL, "W_EXTEND2" );
		}
	}

	public void SetRoleChangeScene( bool inRoleChangeScene ) => m_Core.status.m_InRoleChangeScene = inRoleChangeScene;
	public void SetTimer( int time ) => m_Core.status.m_Time = time; // sec
	public void SetTargetNear( bool isNear )
	{
		m_Core.status.m_IsTargetNear = isNear;
	}

	public void SetDanger( bool isDanger )
	{
		m_Core.status.m_IsDanger = isDanger;
	}

	public void SetMyTeamRole( GameConstants.Role role )
	{
		// Behaviours are told before the new role is stored, and only when it differs, so setting
		// the same role twice does not reset per-turn counters such as the one in
		// BcvMyPlayerKillContinue.
		if( m_Core.status.m_MyTeamRole != role )
		{
			foreach( var behaviour in m_BehaviourList )
			{
				behaviour.OnRoleChange();
			}
		}
		m_Core.status.m_MyTeamRole = role;
	}

	public void SetCharaId( int playerId /* prefab index*/, int playerInfoId /* Core.Status.m_PlayerData index */, int charaId )
	{
		// playerId indexes m_PlayerData directly, and the audio slot is that index plus one, so
		// playerId 0 uses slot value 1 and playerId 2 uses 3.
		var pd = m_Core.status.m_PlayerData[ playerId ];
		pd.playerId = playerId;
		pd.playerInfoId = playerInfoId;
		pd.audioSlot = (UJKAudio.SLOT)( playerId + 1 );
		pd.charaId = charaId;
	}

	public void SetTeamScore( int scoreMyTeam, int scoreRivalTeam )
	{
		m_Core.status.m_ScoreMyTeam = scoreMyTeam;
		m_Core.status.m_ScoreRivalTeam = scoreRivalTeam;
	}

	public void DownPlayer( int idPlayerDown, int idPlayerKill )
	{
		// Only counters rise here; behaviours such as BcvKillDown notice a down or kill by
		// comparing these counts with the ones they saw last frame.
		m_Core.status.GetPlayerDataFromPlayerId( idPlayerKill ).killCount ++;
		m_Core.status.GetPlayerDataFromPlayerId( idPlayerDown ).downCount ++;

		m_Core.status.GetPlayerDataFromPlayerId( idPlayerDown ).down = true;
		Debug.Log( $"{GetType()} DownPlayer {idPlayerDown}" );
	}

	public void ResetDownPlayer( int idPlayer )
	{
		m_Core.status.GetPlayerDataFromPlayerId( idPlayer ).down = false;
		Debug.Log( $"{GetType()} ResetDownPlayer {idPlayer}" );
	}

	public void SetDownRemain( int remain )
	{
		m_Core.status.m_DownRemain = remain;
	}

	public void SetCheckpoint( int idCheckpoint, bool isChecked, int idPlayer )
	{
		var ev = new BcvCore.Status.CheckpointEvent();
		ev.idCheckpoint = idCheckpoint;
		ev.idPlayer = idPlayer;
		ev.isChecked = isChecked;

		// The previous holder is -1 when the checkpoint has never been set or was last unchecked.
		if( m_Core.status.m_CheckpointStatus.ContainsKey( idCheckpoint ) )
		{
			ev.idPlayerPrev = m_Core.status.m_CheckpointStatus[ idCheckpoint ];
		}
		else
		{
			ev.idPlayerPrev = -1;
		}

		m_Core.status.m_CheckpointEventList.Add( ev );
		// Unchecking stores -1, so the next event for this checkpoint reports no previous holder.
		m_Core.status.m_CheckpointStatus[ idCheckpoint ] = isChecked ? idPlayer : -1;
	}

	public void SetSkill( GameConstants.Skill skill )
	{
		m_Core.status.m_CurrentSkill = skill;

		bool available;
		// The newly selected skill counts as usable at once only when its gauge is enough and it
		// is enabled; selecting Common with m_EnoughSkillSub true but m_EnableSkillSub false gives
		// false.
		switch( m_Core.status.m_CurrentSkill )
		{
		case GameConstants.Skill.Unique: available = m_Core.status.m_EnoughSkillMain && m_Core.status.m_EnableSkillMain; break;
		case GameConstants.Skill.Common: available = m_Core.status.m_EnoughSkillSub && m_Core.status.m_EnableSkillSub; break;
		default: available = false; break;
		}
		m_Core.status.m_IsCurrentSkillUsed = available;
	}


	public void SetSkillEnough( bool unique, bool common )
	{
		bool emit;
		// emit is true only when the gauge flag of the current skill rises while that skill is
		// enabled. For Unique, m_EnoughSkillMain going from false to true with m_EnableSkillMain
		// true sets it, while true again leaves it false. The old flags must be read before they
		// are overwritten below.
		switch( m_Core.status.m_CurrentSkill )
		{
		// == 変わった時のみ   && コール可能状態
		case GameConstants.Skill.Unique: emit = ( m_Core.status.m_EnoughSkillMain != unique ) && unique && m_Core.status.m_EnableSkillMain; break;
		case GameConstants.Skill.Common: emit = ( m_Core.status.m_EnoughSkillSub != common ) && common && m_Core.status.m_EnableSkillSub; break;
		default: emit = false; break;
		}

		m_Core.status.m_IsCurrentSkillUsed = emit;
		m_Core.status.m_EnoughSkillMain = unique;
		m_Core.status.m_EnoughSkillSub = common;
	}

	public void SetSkillEnable( bool unique, bool common )
	{
		bool emit;
		// Same rule as SetSkillEnough, but emit is set when the enable flag rises while the gauge
		// is already enough.
		switch( m_Core.status.m_CurrentSkill )
		{
		// == 変わった時のみ   && コール可能状態
		case GameConstants.Skill.Unique: emit = m_Core.status.m_EnoughSkillMain && ( m_Core.status.m_EnableSkillMain != unique ) && unique; break;
		case GameConstants.Skill.Common: emit = m_Core.status.m_EnoughSkillSub && ( m_Core.status.m_EnableSkillSub != common ) && common; break;
		default: emit = false; break;
		}

		m_Core.status.m_IsCurrentSkillUsed = emit;
		m_Core.status.m_EnableSkillMain = unique;
		m_Core.status.m_EnableSkillSub = common;
	}
}
