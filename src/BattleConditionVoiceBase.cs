/*
 * Drives in-battle system voice lines from a shared battle state. BcvCore holds that Status object
 * and tracks the single voice instance it last started. A new request either yields to that voice
 * or cuts it off, depending on priority. BcvBehaviour's play helpers all go through the core, and
 * a behaviour must be handed its core by GameStart before Update or Status is used. Destroy runs
 * the subclass hook before dropping the core. BcvTime watches Status.m_Time and announces the
 * countdown seconds and the one-minute mark.
 */
using System;
using System.Collections.Generic;
using ChaseGame;

internal class BcvCore
{
    /// <summary>
    /// HIGH stops a voice that is still playing so the new one can start; NORMAL gives up and
    /// returns the error instance ID instead.
    /// </summary>
    public enum PRIORITY
    {
        HIGH,
        NORMAL,
    }

    #region Status

    /// <summary>
    /// Shared battle state; the behaviours only read it, and BcvTime compares m_Time between
    /// frames.
    /// </summary>
    public class Status
    {
        public class PlayerData
        {
            public int playerId;
            public int playerInfoId;
            public int charaId;
            public int killCount;
            public int downCount;
            public UJKAudio.SLOT audioSlot;
            public bool down;
        }

        public struct CheckpointEvent
        {
            public int idCheckpoint;
            public int idPlayer;
            public int idPlayerPrev;
            public bool isChecked;
        }

        public bool m_InRoleChangeScene;
        public bool m_GameEnd;

        /// <summary>
        /// Six slots, each created by the constructor with playerId -1 and zero counts.
        /// </summary>
        public PlayerData[] m_PlayerData;
        public GameConstants.Role m_MyTeamRole = GameConstants.Role.NONE;

        public bool m_IsTargetNear;
        public bool m_IsDanger;
        public int m_ScoreMyTeam;
        public int m_ScoreRivalTeam;
        public int m_DownRemain;

        public Dictionary<int, int> m_CheckpointStatus = new Dictionary<int, int>();
        public List<CheckpointEvent> m_CheckpointEventList = new List<CheckpointEvent>();

        public bool m_IsEnableAutoSkillChangeSetting;
        public bool m_IsPrevEnableAutoSkillChangeSetting;
        public GameConstants.Skill m_CurrentSkill;
        public bool m_IsCurrentSkillUsed;
        public bool m_EnoughSkillMain;
        public bool m_EnoughSkillSub;
        public bool m_EnableSkillMain;
        public bool m_EnableSkillSub;

        /// <summary>
        /// Remaining seconds; it starts at 999, above every threshold BcvTime checks.
        /// </summary>
        public int m_Time = 999;

        public Status()
        {
            this.m_PlayerData = new PlayerData[6];
            for (int i = 0; i < this.m_PlayerData.Length; ++i)
            {
                this.m_PlayerData[i] = new PlayerData
                {
                    playerId = -1,
                    killCount = 0,
                    downCount = 0
                };
            }
        }

        /// <summary>
        /// Indexes the slot array directly, so playerId must lie in 0..5; there is no search and no
        /// null result.
        /// </summary>
        public PlayerData GetPlayerDataFromPlayerId(int playerId)
        {
            return this.m_PlayerData[playerId];
        }

        /// <summary>
        /// Linear search that returns the first slot whose playerInfoId matches, or null when none
        /// does; slots never assigned keep playerInfoId 0, so a lookup of 0 can match an unset
        /// slot.
        /// </summary>
        public PlayerData GetPlayerDataFromPlayerInfoId(int playerInfoId)
        {
            for (int i = 0; i < this.m_PlayerData.Length; ++i)
            {
                if (this.m_PlayerData[i].playerInfoId == playerInfoId)
                {
                    return this.m_PlayerData[i];
                }
            }
            return null as PlayerData;
        }

        /// <summary>
        /// True when the team role is Chaser; both this and the Getter check are false while the
        /// role is still NONE.
        /// </summary>
        public bool IsMyTeamRoleOni
        {
            get { return this.m_MyTeamRole == GameConstants.Role.Chaser; }
        }
        public bool IsMyTeamRoleHito
        {
            get { return this.m_MyTeamRole == GameConstants.Role.Getter; }
        }
    }

    #endregion

    #region Core

    public Status status = new Status();

    /// <summary>
    /// Cached result of UpdateVox; CanPlayVox reads only this cache, so it is as fresh as the last
    /// UpdateVox call.
    /// </summary>
    private bool m_VoxPlaying = false;
    private string m_VoxLabel = "";
    private int m_VoxInstance = USnd.AudioDefine.INSTANCE_ID_ERROR;

    public void UpdateVox()
    {
        // With no tracked instance the voice counts as not playing; otherwise the audio layer is
        // asked.
        m_VoxPlaying = (this.m_VoxInstance != USnd.AudioDefine.INSTANCE_ID_ERROR)
                       ? UJKAudio.IsPlaying(this.m_VoxInstance)
                       : false;
    }

    public bool CanPlayVox()
    {
        return !(this.m_VoxPlaying);
    }

    public int PlaySysVox(PRIORITY priority, UJKAudio.SystemType type, string label)
    {
        // Builds the label as the type's string, an underscore, then the given label, and applies
        // the same priority rules.
        return this.PlaySysVox(priority, UJKAudio.SystemTypeToString(type) + "_" + label);
    }

    public int PlaySysVox(PRIORITY priority, string label)
    {
        // During the role-change scene every request is refused with the error ID, whatever its
        // priority.
        if (this.status.m_InRoleChangeScene)
        {
            return USnd.AudioDefine.INSTANCE_ID_ERROR;
        }

        // 再生中ボイス判定
        if ((this.m_VoxInstance != USnd.AudioDefine.INSTANCE_ID_ERROR) && UJKAudio.IsPlaying(this.m_VoxInstance))
        {
            if (priority == PRIORITY.NORMAL)
            {
                UnityEngine.Debug.Log("BattleConditionVoice : " + label + "の再生は" + this.m_VoxLabel + "再生中なのでエラー");
                return USnd.AudioDefine.INSTANCE_ID_ERROR;
            }
            else
            {
                UnityEngine.Debug.Log("BattleConditionVoice : " + label + "の再生のため" + this.m_VoxLabel + "を停止");
                UJKAudio.Stop(this.m_VoxInstance);
            }
        }

        // Instance and label are replaced even when the new play returns the error ID, which
        // leaves nothing tracked for the next request's check.
        this.m_VoxInstance = UJKAudio.PlaySysVox(label);
        this.m_VoxLabel = label;

        return this.m_VoxInstance;
    }

    #endregion
}

internal abstract class BcvBehaviour : UnityEngine.Object
{
    /// <summary>
    /// Set to true by GameStart; BcvTime.Update returns early until then.
    /// </summary>
    protected bool IsInGgame { get; private set; }
    public BcvCore Core { get; set; }
    /// <summary>
    /// Dereferences Core, so it works only after GameStart or an explicit Core assignment.
    /// </summary>
    protected BcvCore.Status Status { get { return this.Core.status; } }

    public void GameStart(BcvCore parameter)
    {
        // Core is assigned before OnGameStart so overrides can already read Status.
        this.IsInGgame = true;
        this.Core = parameter;
        this.OnGameStart();
    }

    public void Destroy()
    {
        // The hook runs before Core is cleared so overrides can still reach the core.
        this.OnDestroy();
        this.Core = null;
    }

    protected virtual void OnGameStart()
    {
    }

    public virtual void OnRoleChange()
    { 
    }

    protected virtual void OnDestroy()
    {
    }

    public abstract void Update();

    protected bool CanPlaySysVox()
    {
        return this.Core.CanPlayVox();
    }

    protected int PlaySysVox(BcvCore.PRIORITY priority, UJKAudio.SystemType type, string label)
    {
        return this.Core.PlaySysVox(priority, type, label);
    }

    protected int PlaySysVox(BcvCore.PRIORITY priority, string label)
    {
        return this.Core.PlaySysVox(priority, label);
    }
}

internal class BcvTime : BcvBehaviour
{
    /// <summary>
    /// Remaining time seen on the previous Update; only a change against it can trigger a voice.
    /// </summary>
    public int m_TimePrev;

    protected override void OnGameStart()
    {
        this.m_TimePrev = this.Status.m_Time;
    }

    public override void Update()
    {
        if (this.IsInGgame == false)
        {
            return;
        }

        if (this.Status.m_Time == this.m_TimePrev)
        {
            return;
        }

        int time = this.Status.m_Time;
        int timePrev = this.m_TimePrev;

        UJKAudio.SystemType type = UJKAudio.SystemType.White; // it doesn't matter
        // Branches are tested from 0 upward, so when several seconds are skipped at once only the
        // lowest crossed count plays. Going from 12 to 9 fails the tests for 0 to 8 and plays
        // COUNT9. A drop across 60 that reaches no count at 10 or below plays REMAIN1, and a rise
        // in time never matches any branch.
        if (timePrev > 0 && time <= 0)
        {
            // NORMAL priority, so a count is skipped rather than cutting off a voice still
            // playing; it is not retried, because m_TimePrev moves on below.
            this.PlaySysVox(BcvCore.PRIORITY.NORMAL, type, "COUNT0");
        }
        else if (timePrev > 1 && time <= 1)
        {
            this.PlaySysVox(BcvCore.PRIORITY.NORMAL, type, "COUNT1");
        }
        else if (timePrev > 2 && time <= 2)
        {
            this.PlaySysVox(BcvCore.PRIORITY.NORMAL, type, "COUNT2");
        }
        else if (timePrev > 3 && time <= 3)
        {
            this.PlaySysVox(BcvCore.PRIORITY.NORMAL, type, "COUNT3");
        }
        else if (timePrev > 4 && time <= 4)
        {
            this.PlaySysVox(BcvCore.PRIORITY.NORMAL, type, "COUNT4");
        }
        else if (timePrev > 5 && time <= 5)
        {
            this.PlaySysVox(BcvCore.PRIORITY.NORMAL, type, "COUNT5");
        }
        else if (timePrev > 6 && time <= 6)
        {
            this.PlaySysVox(BcvCore.PRIORITY.NORMAL, type, "COUNT6");
        }
        else if (timePrev > 7 && time <= 7)
        {
            this.PlaySysVox(BcvCore.PRIORITY.NORMAL, type, "COUNT7");
        }
        else if (timePrev > 8 && time <= 8)
        {
            this.PlaySysVox(BcvCore.PRIORITY.NORMAL, type, "COUNT8");
        }
        else if (timePrev > 9 && time <= 9)
        {
            this.PlaySysVox(BcvCore.PRIORITY.NORMAL, type, "COUNT9");
        }
        else if (timePrev > 10 && time <= 10)
        {
            this.PlaySysVox(BcvCore.PRIORITY.NORMAL, type, "COUNT10");
        }
        else if (timePrev > 60 && time <= 60)
        {
            this.PlaySysVox(BcvCore.PRIORITY.NORMAL, type, "REMAIN1");
        }

        // Updated whether or not a voice played, so each threshold is announced at most once per
        // crossing.
        this.m_TimePrev = this.Status.m_Time;
    }
}
