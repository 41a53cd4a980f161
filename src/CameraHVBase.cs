/*
 * Moves a third-person camera rig that follows a battle player. Update turns the rig about its up
 * axis from horizontal input and turns the CameraVBase child for pitch. When there is no input and
 * the target is moving, it instead eases the rig toward the target's rotation. LateUpdate then
 * pulls the rig's position toward the target. Look starts a short coroutine that blends to a
 * direction, and Update ignores input while it runs. Build must be called to supply the input
 * source and the pitch child; without it no input is read and pitch never changes.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

[DisallowMultipleComponent]
public class CameraHVBase : MonoBehaviour, ICameraHVBase
{
    [SerializeField,
     Tooltip("最大角速度 [degree/second]")]
    private float m_autoCameraAssistSpeed = 10;

    public Transform Target
    {
        get
        {
            if (TargetPlayer == null)
            {
                return null;
            }
            return TargetPlayer.GameObject.transform;
        }
    }

    public IBattlePlayerUnit TargetPlayer { get; set; }
    public Vector3 Forword => transform.forward;

    [SerializeField] private CinemachineVirtualCamera FVirtualCamera;
    private const float dangerVirtualCameraFar = -10f;

    // 視点移動速度
    private const float VERTICAL_SPEED = 110;

    /// <summary>
    /// Horizontal speed in degrees per second, indexed by CameraSpeedLevel, so the level must stay
    /// within 0..10 or CurrentCameraSpeed throws.
    /// </summary>
    private static readonly float[] CameraSpeedTable =
    {
        220, 220, 260, 300, 340, 380, 420, 460, 500, 540, 580
    };

    private const float SPEED_MIN = 220f;
    private const float SPEED_MAX = 380f;

    public float CurrentCameraSpeed
    {
        get { return CameraSpeedTable[this.CameraSpeedLevel]; }
    }

    /// <summary>
    /// カメラの移動速度のレベル
    /// </summary>
    public int CameraSpeedLevel { get; set; }

    private Vector3 defaultVirtualCameraPos;

    /// <summary>
    /// プレイヤーによるコントロールの許可
    /// </summary>
    public bool IsControllableByPlayer
    {
        get { return this.m_isControllable; }
        set { this.m_isControllable = value; }
    }

    /// <summary>
    /// 上下左右入力反転
    /// </summary>
    public bool IsInversedHorizontal { get; set; }

    /// <summary>
    /// 上下左右入力反転
    /// </summary>
    public bool IsInversedVertical { get; set; }

    /// <summary>
    /// 回転軸
    /// </summary>
    public Vector3 HorizontalRotationAxis
    {
        // Flipping the axis flips the turn direction for the same input.
        get { return IsInversedHorizontal ? Vector3.down : Vector3.up; }
    }

    /// <summary>
    /// 回転軸
    /// </summary>
    public Vector3 VerticalRotationAxis
    {
        get
        {
            return IsInversedVertical ? Vector3.right : Vector3.left;
        }
    }

    /// <summary>
    /// 自動カメラアシスト角速度 [degree/second]
    /// </summary>
    public float AutoCameraAssistSpeed
    {
        get { return this.m_autoCameraAssistSpeed; }
        set { this.m_autoCameraAssistSpeed = value; }
    }

    /// <summary>
    /// 自動カメラアシストの有効化
    /// </summary>
    public bool IsActiveAutoAssist { get; set; }

    // 入力閾値
    [SerializeField] private float m_inputThreshold = 0.01f;

    // 移動閾値
    [SerializeField] private float m_moveThrehold = 0.5f;
    private readonly List<TransparentObject> m_transparents = new List<TransparentObject>();
    private bool m_isControllable = true;
    /// <summary>
    /// Pitch limits in degrees; Start turns them into bounds on the quaternion's x component.
    /// </summary>
    private float m_maxLimitAngle = 29;
    private float m_minLimitAngle;
    private float m_minVirtualQuaternionValue = 0;
    private float m_maxVirtualQuaternionValue = 0.25f;
    private Transform m_verticalRotateBase;
    private Material transparentMat;

    private IChaseBattleCameraInput cameraInput;

    /// <summary>
    /// 入力手段
    /// </summary>
    public IChaseBattleCameraInput InputSource
    {
        get
        {
            return cameraInput;
        }
        private set
        {
            cameraInput = value;
        }
    }

    void Awake()
    {
    }

    private void OnEnable()
    {
        // Captured each time the component is enabled; Danger(false) returns the virtual camera
        // here.
        defaultVirtualCameraPos = FVirtualCamera.transform.localPosition;
    }

    void Start()
    {
        this.transparentMat = Resources.Load<Material>("ProBuilderTransparentUrp");

        // A rotation of θ about x has an x component of sin(θ/2), so 29 degrees gives about 0.250
        // and the minimum of 0 gives 0; these values replace the field initializers.
        m_maxVirtualQuaternionValue = Mathf.Sin(0.5f * (m_maxLimitAngle / 180) * Mathf.PI);
        m_minVirtualQuaternionValue = Mathf.Sin(0.5f * (m_minLimitAngle / 180) * Mathf.PI);
    }

    private Coroutine m_cameraRotationRoutine;
    private Coroutine m_cameraMoveRoutine;

    void Update()
    {
        // A running Look coroutine owns the rotation, so input and auto-assist are both skipped
        // until it ends.
        if (this.m_cameraRotationRoutine == null)
        {
            if (this.IsControllableByPlayer)
            {
                // Reset starts a Look toward the character's forward and skips the rest of this
                // frame.
                if (this.InputSource?.IsResetCameraButtonOn() == true)
                {
                    this.LookCharacterForward();
                    return;
                }
                var x = this.InputSource?.GetHorizontal() ?? 0;
                var y = this.InputSource?.GetVertical() ?? 0;

                if (Mathf.Abs(x) > this.m_inputThreshold)
                {
                    // Applied on the left of the local rotation, so the turn is about the parent's
                    // up or down axis. Full input at level 0 gives 220 degrees per second, about
                    // 3.7 degrees per frame at 60 fps.
                    var xq = Quaternion.AngleAxis(x * this.CurrentCameraSpeed * Time.deltaTime,
                        this.HorizontalRotationAxis);
                    this.transform.localRotation = xq * this.transform.localRotation;
                }

                if (Mathf.Abs(y) > this.m_inputThreshold)
                {
                    // The step is input times 110 times twice the frame time, clamped to 29
                    // degrees per frame: full input at 60 fps gives about 3.7 degrees.
                    var yq = Quaternion.AngleAxis(
                        Mathf.Clamp(y * VERTICAL_SPEED * Time.deltaTime * 2, -m_maxLimitAngle, m_maxLimitAngle),
                        this.VerticalRotationAxis);
                    if (m_verticalRotateBase)
                    {
                        var r = yq * m_verticalRotateBase.localRotation;
                        // Clamping the x component keeps the accumulated pitch between the limits
                        // computed in Start.
                        r.x = Mathf.Clamp(r.x, m_minVirtualQuaternionValue,
                            m_maxVirtualQuaternionValue);
                        this.m_verticalRotateBase.localRotation = r;
                    }
                }

                if (this.TargetPlayer != null && this.IsActiveAutoAssist)
                {
                    // カメラ上下左右の操作をしていないとき

                    if (Mathf.Abs(y) <= this.m_inputThreshold &&
                        Mathf.Abs(x) <= this.m_inputThreshold
                    )
                    {
                        // キャラクターが移動しているとき限定

                        var v = this.TargetPlayer.ChaseCharaBody.velocity;
                        // Squared speed is compared with 0.5, so the character must move faster
                        // than about 0.71.
                        if (this.m_moveThrehold < v.sqrMagnitude)
                        {
                            // カメラが一定角度回転していたら動かし始めます
                            var angle = Quaternion.Angle(this.Target.rotation, this.transform.rotation);
                            // Assist acts only on a gap of 10 to 90 degrees, or up to 170 in a
                            // development build; smaller gaps are left alone.
                            if (this.IsMoveAutoCameraAngle(angle))
                            {
                                // 角度によって回転スピードを変えることも可能
                                var step = this.AutoCameraAssistSpeed * angle *
                                           Time.deltaTime * Time.deltaTime; // Time.deltaTime * Time.deltaTime=UpdateRate
                                var result =
                                    Quaternion.RotateTowards(this.transform.rotation, this.Target.rotation, step);
                                transform.rotation = result;
                            }
                        }
                    }
                }
            }
        }
    }

    private bool IsMoveAutoCameraAngle(float angle)
    {
        var min = 10;
        var max = Debug.isDebugBuild ? 170 : 90;
        return min <= angle && angle <= max;
    }

    private int frameCount;

    void LateUpdate()
    {
        if ((this.Target == null))
        {
            return;
        }

        this.frameCount = Time.frameCount;
        // Exponential follow: at 60 fps the rig covers 12.5% of the remaining gap each frame, and
        // any frame longer than about 0.133 s snaps it onto the target.
        var speed = Mathf.Min(1, Time.deltaTime * 7.5f);
        transform.position = Vector3.Lerp(transform.position, this.Target.position, speed);
    }

    /// <summary>
    /// 構築
    /// </summary>
    /// <param name="input"></param>
    public void Build(IChaseBattleCameraInput input)
    {
        InputSource = input;
        // Pitch is applied to this child only; if it is absent, vertical input has no effect.
        this.m_verticalRotateBase = this.transform.Find("CameraVBase");
    }

    private IEnumerator LookForcibly(Vector3 direction, float duration = 0.25f)
    {
        // Built with world up, so the result has no roll; it is written to localRotation.
        Quaternion targetAttitude = Quaternion.LookRotation(direction, Vector3.up);

        Quaternion startAttitude = this.transform.localRotation;

        float startTime = Time.time;

        // Linear blend over the duration, followed by an exact set at the end, since the last
        // frame's progress stays below 1.
        while (Time.time - startTime < duration)
        {
            var progress = (Time.time - startTime) / duration;
            Quaternion currentAttitude = Quaternion.Lerp(startAttitude, targetAttitude, progress);
            this.transform.localRotation = currentAttitude;
            yield return null;
        }

        this.transform.localRotation = targetAttitude;
        // Clearing the handle hands rotation back to Update.
        this.m_cameraRotationRoutine = null;
    }

    public void Look(Vector3 direction)
    {
        Debug.LogFormat(GetType() + " LookDirect:" + direction);

        // The running blend is stopped first so that it and the new one do not both write the
        // rotation.
        if (this.m_cameraRotationRoutine != null)
        {
            this.StopCoroutine(this.m_cameraRotationRoutine);
            this.m_cameraRotationRoutine = null;
        }

        this.m_cameraRotationRoutine = this.StartCoroutine(this.LookForcibly(direction));
    }

    public void LookExclusively(Transform target)
    {
        // Clearing the target stops both LateUpdate following and auto-assist, so the camera stays
        // at the given transform.
        this.TargetPlayer = null;
        transform.position = (target.position);
        this.Look(target.forward);
    }

    public void LookCharacterForward()
    {
        if (this.Target != null)
        {
            this.Look(this.Target.forward);
        }
    }

    public void Danger(bool isDanger)
    {
        Debug.Log($"デンジャー:{isDanger}");

        // Any slide in progress is stopped, and the new one starts from wherever the camera is
        // now.
        if (this.m_cameraMoveRoutine != null)
        {
            this.StopCoroutine(this.m_cameraMoveRoutine);
            this.m_cameraMoveRoutine = null;
        }

        if (isDanger)
        {
            var current = FVirtualCamera.transform.localPosition;
            var stop = current;
            // Only z changes; x and y keep their current values.
            stop.z = dangerVirtualCameraFar;
            this.m_cameraMoveRoutine = this.StartCoroutine(this.MoveCamera(current, stop));
        }
        else
        {
            var current = FVirtualCamera.transform.localPosition;
            var stop = defaultVirtualCameraPos;
            this.m_cameraMoveRoutine = this.StartCoroutine(this.MoveCamera(current, stop));
        }
    }

    private IEnumerator MoveCamera(Vector3 start, Vector3 stop)
    {
        if (FVirtualCamera == null)
        {
            yield break;
        }

        var startTime = Time.time;
        // Half-second linear slide, finished with an exact set to the stop position.
        var duration = 0.5f;

        while (Time.time - startTime < duration)
        {
            var progress = (Time.time - startTime) / duration;
            var newPos = Vector3.Lerp(start, stop, progress);
            FVirtualCamera.transform.localPosition = newPos;
            yield return null;
        }

        FVirtualCamera.transform.localPosition = stop;
    }

    /// <summary>
    /// Holds a renderer together with its original material.
    /// </summary>
    private class TransparentObject
    {
        public MeshRenderer Renderer { get; }
        public Material OriginalMaterial { get; }

        public TransparentObject(MeshRenderer renderer, Material original)
        {
            this.Renderer = renderer;
            this.OriginalMaterial = original;
        }
    }
}
