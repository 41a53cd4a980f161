/*
 * Base class for per-character chase-battle states. Setup gives each state four objects: a
 * Parameter with the character's situation and services, an Output carrying results such as
 * velocity, rotation and animation state, a Request holding the one pending action chosen by
 * priority, and share data. Subclasses use CalculateMove to turn stick input into a velocity
 * scaled by surface and speed-rate factors, and CalculateRotation to get a facing. Audio and
 * logging calls are passed to the character's services and skipped when a service is missing.
 * Setup has to run before any member that reads parameter.
 */
using ChaseGame;
using static ChaseGame.GameConstants;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Updatはフレーム落ちしない
/// 他はフレーム落ちする
/// </summary>
public abstract class ChaseGamePlayerCharaState : StateBehaviourBase, IChasePlayerAudio, ILogHandler
{
    public class Parameter
    {
        public int idChara;
        public IBattlePlayerUnitUseCase events;
        public IChasePlayerEffect effect;
        public Logger logger;

        public Vector3 position;
        public Vector3 velocity;
        public Quaternion rotation;

        public Role role;

        public GroundedCheck.Result groundCheckResult;

        public bool isInWater;

        public bool isOnWall;
        public bool isGrounded;
        public bool isNearGround;
        public bool isOnSlowMoveObj;
        public bool isOnNotJumpableObj;
        public bool isOnJumpThroughObj;
        public bool isJumpPointUnder;
        public bool isSlidingPointUpper;

        /// <summary>
        /// Multiplied into the speed rate in CalculateMove before the IPlayerSpeedRate factors are
        /// applied.
        /// </summary>
        public float moveSpeedRatio;

        public PlayerCharaWeapon weapon;

        /// <summary>
        /// 通常ジャンプを強化できるか
        /// </summary>
        public bool isEnhanceNormalJump;
    }

    /// <summary>
    /// Setup keeps the reference it is given, so fields written here are seen by anything else
    /// holding the same Output.
    /// </summary>
    public class Output
    {
        public bool isPhysicsInvalid;
        public Vector3 velocity;
        public Quaternion rotation;
        public int animationState;
        public float runParameter;

        public float collosionHeightRate;
        public bool slidingObstacleDisable;
    }

    /// <summary>
    /// Holds a single pending action. A newer request replaces it only if its priority is at least
    /// as high; states read it with GetRequest and reset it with ClearRequest.
    /// </summary>
    public class Request
    {
        public enum Type
        {
            None,

            NormalSliding,
            NormalJump,

            BigJump,
            HiJump,

            Down,
            Stun,

            Start,
            Select,
            Disap,
            Yay,

            Charge,
            Skill,
            Skill003,
        }

        private Type type;

        public float stunTime;

        public SkillDataParam skill;
        public int skillActivateId;

        public Logger Logger;

        public event Action<Request,Type> setReequestEvent;

        /// <summary>
        /// A higher number wins. Every Type member has an entry, so the lookups in SetRequest find
        /// a value; a new enum member needs an entry here too, or SetRequest throws
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Type, int> priority = new Dictionary<Type, int>
        {
            { Type.None, 0 },

            { Type.BigJump, 1 },
            { Type.HiJump, 1 },
            { Type.Start, 1 },
            { Type.Select, 1 },

            { Type.Skill, 2 },
            { Type.Charge, 2 },

            { Type.NormalSliding, 3 },
            { Type.NormalJump, 3 },

            { Type.Skill003, 4 },

            { Type.Disap, 5 },
            { Type.Yay, 5 },

            { Type.Stun, 6 },
            
            { Type.Down, 7 },

        };

        /// <summary>
        /// Returns true when the request is accepted. Equal priority replaces: with NormalJump (3)
        /// pending, NormalSliding (3) is taken; with Stun (6) pending, NormalJump (3) is refused, a
        /// warning is logged and false is returned.
        /// </summary>
        public bool SetRequest(Type type)
        {
            // 優先度から現在のリクエスト内容を取り消すか
            if(priority[this.type] <= priority[type])
            {
                // The change event fires only for a different type, and before the new type is
                // stored, so handlers still see the old type through the Request and get the new
                // one as the second argument.
                if (this.type != type)
                {
                    CallbackUtil.InvokeSafety(this.setReequestEvent, this, type);
                }
                // Replacing a pending Skill, even with another Skill, drops its activation id.
                if (this.type == Type.Skill)
                {
                    this.skillActivateId = 0;
                }
                Logger?.Log($"{GetType()} SetRequest now:{this.type} req:{type}");
                this.type = type;
                return true;
            }
            else
            {
                Logger?.Log(LogType.Warning, $"{GetType()} request cancel now:{this.type} req:{type}");
                return false;
            }
        }

        public Type GetRequest()
        {
            return this.type;
        }

        public void ClearRequest()
        {
            // After clearing a Skill request, skillActivateId keeps its value; clearing any other
            // type zeroes it.
            if (this.type != Type.Skill)
            {
                this.skillActivateId = 0;
            }
            type = Type.None;
        }
    }

    protected Parameter parameter { get; private set; }
    protected Output output { get; private set; }
    protected Request request { get; set; }
    protected StateBehaviourShareData shareData { get; set; }

    /// <summary>
    /// Queries the events service on every access and discards the body out value.
    /// </summary>
    protected IChaseBattleInput BattleInput
    {
        get
        {
            IChaseBattleInput playerInput = null;
            IChaseCharaBody body;
            parameter.events.GetInput(out playerInput, out body);
            return playerInput;
        }
    }
    /// <summary>
    /// Fetched anew on each access and may be null; the audio helpers below check for that.
    /// </summary>
    protected IChasePlayerAudio Audio => parameter.events.GetAudio();
    protected IChasePlayerEffect Effect => parameter.effect;
    protected Logger Logger => parameter.logger;

    protected Vector3 CharacterPosition => parameter.position;
    protected Vector3 CharacterVelocity => parameter.velocity;
    protected Quaternion CharacterRotation => parameter.rotation;
    public Role Role => parameter.role;

    public bool IsOnWall => parameter.isOnWall;
    public bool IsOnNotJumpableObj => parameter.isOnNotJumpableObj;
    public bool IsOnSlowMoveObj => parameter.isOnSlowMoveObj;
    public bool IsOnJumpThroughObj => parameter.isOnJumpThroughObj;
    public bool IsJumpPointUnder => parameter.isJumpPointUnder;
    public bool IsSlidingPointUpper => parameter.isSlidingPointUpper;
    public bool IsGrounded
    {
        get
        {
            _ = parameter.isGrounded;
            return parameter.isGrounded;
        }
    }
    public bool IsNearGround => parameter.isNearGround;

    public float MoveSpeedRatio => parameter.moveSpeedRatio;

    /// <summary>
    /// Must run before any other member, because the properties dereference parameter without a
    /// null check. The four objects are kept by reference, not copied.
    /// </summary>
    public void Setup(
            Parameter param, 
            Output output, 
            Request request, 
            StateBehaviourShareData shareData)
    {
        this.parameter = param;
        this.output = output;
        this.request = request;
        this.shareData = shareData;
    }

    protected Vector3 CalculateMove(float speedRate)
    {
        return CalculateMove(speedRate, BattleInput.GetHorizontal(), BattleInput.GetVertical());
    }

    protected Vector3 CalculateMove(float speedRate, float inputMoveH, float inputMoveV)
    {
        Vector3 inputDirection = Vector3.zero;

        // When both axes are below float.Epsilon, the direction stays zero and the result is no
        // movement.
        if (float.Epsilon <= Mathf.Abs(inputMoveH) || float.Epsilon <= Mathf.Abs(inputMoveV))
        {
            // The stick values are used as given, not normalized, so the length of the input
            // scales the speed.
            inputDirection = new Vector3(inputMoveH, 0.0f, inputMoveV);
        }

        // Standing on a slow-move object cuts the input to 80%.
        if(IsOnSlowMoveObj)
        {
            inputDirection *= 0.8f;
        }
        speedRate *= parameter.moveSpeedRatio;

        // 移動速度倍率の変更を反映する

        IPlayerSpeedRate speedRateInstance = parameter.events.SpeedRate;
        // When PlayerSpeedRate is the implementation, MultiplyDownRate and NonMultiplyRateMin are
        // fixed at 1, so only the other three factors change the result.
        speedRate = speedRate
            * speedRateInstance.MultiplyUpRate
            * speedRateInstance.MultiplyDownRate
            * speedRateInstance.NonMultiplyRateMax
            * speedRateInstance.NonMultiplyRateMin
            * speedRateInstance.SpeedRateByAreaEffect;

        // 5.0 is the base speed per unit of input. For example, input (1, 0) with speedRate 1,
        // moveSpeedRatio 1 and all factors 1 gives (5, 0, 0). On a slow object it gives (4, 0, 0),
        // and with MultiplyUpRate 1.2 it gives (6, 0, 0).
        return inputDirection * 5.0f * speedRate;
    }

    /// <summary>
    /// Returns a facing that turns only about the vertical axis, following the horizontal velocity.
    /// </summary>
    protected Quaternion CalculateRotation(Vector3 velocity)
    {
        Quaternion targetR;
        Vector3 v = velocity;
        // Dropping y keeps vertical speed from tilting the facing.
        v.y = 0.0f;
        
        if (float.Epsilon < v.sqrMagnitude) // 要は速度がゼロじゃなければってやつ
        {
            targetR = Quaternion.LookRotation(v.normalized, Vector3.up);
        }
        else
        {
            // With no horizontal motion, for example velocity (0, -3, 0) while falling, the
            // current rotation is kept, because LookRotation needs a non-zero direction.
            targetR = parameter.rotation;
        }

        return targetR;
    }

    public void PlayVox(bool isPlayer, string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal)
    {
        Audio?.PlayVox(isPlayer, label, pri);
    }

    public void PlayVox(bool isPlayer, UJKAudio.CharaType type, string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal)
    {
        Audio?.PlayVox(isPlayer, type, label, pri);
    }

    public void PlayDemoVox(string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal)
    {
        Audio?.PlayDemoVox(label, pri);
    }

    public void PlayDemoVox(UJKAudio.CharaType type, string label, IChasePlayerAudio.Priority pri = IChasePlayerAudio.Priority.Normal)
    {
        Audio?.PlayDemoVox(type, label, pri);
    }

    /// <summary>
    /// Returns the sound instance id, or INSTANCE_ID_ERROR when no audio service is available.
    /// </summary>
    public int PlaySfx(bool isPlayer, string label)
    {
        if (Audio == null)
            return USnd.AudioDefine.INSTANCE_ID_ERROR;

        return Audio.PlaySfx(isPlayer, label);
    }

    public void SetMute(bool mute)
    {
        Audio?.SetMute(mute);
    }

    /// <summary>
    /// This and the logging members below forward to parameter.logger and do nothing when it is
    /// null.
    /// </summary>
    public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
    {
        Logger?.LogFormat(logType, context, format, args);
    }

    public void LogException(Exception exception, UnityEngine.Object context)
    {
        Logger?.LogException(exception, context);
    }

    public bool IsLogTypeAllowed(LogType logType)
    {
        if(Logger != null) return Logger.IsLogTypeAllowed(logType);
        // With no logger, every log type is reported as not allowed.
        return false;
    }

    public void Log(LogType logType, object message)
    {
        Logger?.Log(logType, message);
    }

    public void Log(LogType logType, object message, UnityEngine.Object context)
    {
        Logger?.Log(logType, message, context);
    }

    public void Log(LogType logType, string tag, object message)
    {
        Logger?.Log(logType, tag, message);
    }

    public void Log(LogType logType, string tag, object message, UnityEngine.Object context)
    {
        Logger?.Log(logType, tag, message, context);
    }

    public void Log(object message)
    {
        Logger?.Log(message);
    }

    public void Log(string tag, object message)
    {
        Logger?.Log(tag, message);
    }

    public void Log(string tag, object message, UnityEngine.Object context)
    {
        Logger?.Log(tag, message, context);
    }

    public void LogWarning(string tag, object message)
    {
        Logger?.LogWarning(tag, message);
    }

    public void LogWarning(string tag, object message, UnityEngine.Object context)
    {
        Logger?.LogWarning(tag, message, context);
    }

    public void LogError(string tag, object message)
    {
        Logger?.LogError(tag, message);
    }

    public void LogError(string tag, object message, UnityEngine.Object context)
    {
        Logger?.LogError(tag, message, context);
    }

    public void LogFormat(LogType logType, string format, params object[] args)
    {
        Logger?.LogFormat(logType, format, args);
    }

    public void LogException(Exception exception)
    {
        Logger?.LogException(exception);
    }
}
