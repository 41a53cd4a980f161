/*
 * Drives a camera settings panel with a speed stepper from 1 to 10 and four option toggles, and
 * opens and closes the panel through Animator "in" and "out" triggers. Each value change is
 * forwarded to subscribers through the Change* events. The m_SliderBusy flag blocks a second
 * animation until the current one ends. m_SliderOpen tracks the panel state. m_IsClick records any
 * interaction. SettingCloseTimer polls these flags through GetSliderOpen and GetIsClick and closes
 * the panel with CloseSlider.
 */
using System.Collections;
using ChaseGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class CameraSpeedSetting : MonoBehaviour
{
    [SerializeField] private Animator m_AnimatorTop = default;
    [SerializeField] private TextMeshProUGUI m_ImgSpeedText = default;
    [SerializeField] private Button m_BtnToggle = default;
    [SerializeField] private Button m_BtnSpeedUp = default;
    [SerializeField] private Button m_BtnSpeedDown = default;
    [SerializeField] private Toggle m_TglReverseVertical = default;
    [SerializeField] private Toggle m_TglReverseHorizontal = default;
    [SerializeField] private Toggle m_TglEnableAutoCamera = default;
    [SerializeField] private Toggle m_TglSameTeamMatching = default;
    [SerializeField] private CanvasGroup m_CanvasGroup = default;
    [SerializeField] private GameObject m_MatchingSettingDisable = default;

    /// <summary>
    /// Holds the current camera speed. OnSpeedUp and OnSpeedDown keep it between CAM_SPEED_MIN and
    /// CAM_SPEED_MAX. The Speed setter does not clamp the value.
    /// </summary>
    private int m_Spped = CAM_SPEED_DEFAULT;
    private const int CAM_SPEED_MIN = 1;
    private const int CAM_SPEED_DEFAULT = 3;
    private const int CAM_SPEED_MAX = 10;
    private bool m_EnableSetting;
    /// <summary>
    /// True while the panel is open or is animating open. It is flipped before the matching
    /// animation starts.
    /// </summary>
    private bool m_SliderOpen;
    /// <summary>
    /// True from the start of an open or close animation until its coroutine sees the Animator
    /// settle.
    /// </summary>
    private bool m_SliderBusy;
    /// <summary>
    /// Set by every button or toggle handler and cleared only through ResetIsClick.
    /// </summary>
    private bool m_IsClick;
    public event System.Action<int> ChangeSpeed;
    public int Speed
    {
        get => m_Spped;
        set
        {
            if (m_Spped != value)
            {
                m_Spped = value;

                // SetSliderUI also raises ChangeSpeed, so assigning a new Speed notifies
                // subscribers.
                SetSliderUI( m_EnableSetting, m_Spped );
            }
        }
    }

    public event System.Action<bool> ChangeReverseVertical;
    public bool ReverseVertical
    {
        get => m_TglReverseVertical.isOn;
        set
        {
            if (m_TglReverseVertical.isOn != value)
            {
                // SetIsOnWithoutNotify keeps OnReverseVertical, and its sound effect, from
                // running. The event is then raised directly below.
                m_TglReverseVertical.SetIsOnWithoutNotify( value );

                ChangeReverseVertical.InvokeSafety( value );
            }
        }
    }

    public event System.Action<bool> ChangeReverseHorizontal;
    public bool ReverseHorizontal
    {
        get => m_TglReverseHorizontal.isOn;
        set
        {
            if (m_TglReverseHorizontal.isOn != value)
            {
                m_TglReverseHorizontal.SetIsOnWithoutNotify( value );

                ChangeReverseHorizontal.InvokeSafety( value );
            }
        }
    }

    public event System.Action<bool> ChangeEnableAutoCamera;
    public bool EnableAutoCamera
    {
        get => m_TglEnableAutoCamera.isOn;
        set
        {
            if (m_TglEnableAutoCamera.isOn != value)
            {
                m_TglEnableAutoCamera.SetIsOnWithoutNotify( value );

                ChangeEnableAutoCamera.InvokeSafety( value );
            }
        }
    }

    public event System.Action<bool> ChangeSameTeamMatching;
    public bool SameTeamMatching
    {
        get => m_TglSameTeamMatching.isOn;
        set
        {
            if (m_TglSameTeamMatching.isOn != value)
            {
                m_TglSameTeamMatching.SetIsOnWithoutNotify( value );

                ChangeSameTeamMatching.InvokeSafety( value );
            }
        }
    }

    public bool EnableSetting
    {
        get => m_EnableSetting;
        set
        {
            // This condition is true exactly when value differs from the current state.
            if ((m_EnableSetting && !value) || (!m_EnableSetting && value))
            {
                m_EnableSetting = value;
                SetSliderUI( m_EnableSetting, m_Spped );

                if (!m_EnableSetting)
                {
                    // Disabling the panel also closes the slider once any running animation has
                    // finished.
                    StartCoroutine( CoSliderForceClose() );
                }
            }
        }
    }
    public bool EnableMatchingSetting
    {
        // m_MatchingSettingDisable is active while matching setting is disabled, so the getter
        // inverts its active state.
        get => !m_MatchingSettingDisable.activeSelf;
        set
        {
            var state = !value;
            if ((m_MatchingSettingDisable.activeSelf && !state) || (!m_MatchingSettingDisable.activeSelf && state))
            {
                m_MatchingSettingDisable.SetActive(state);
            }
        }
    }

    private void Start()
    {
        // Resets the speed to the default of 3 and raises ChangeSpeed with 3 through SetSliderUI.
        m_Spped = CAM_SPEED_DEFAULT;
        SetSliderUI(false, CAM_SPEED_DEFAULT);
        m_BtnToggle.onClick.AddListener( ToggleSlider );
        m_BtnSpeedUp.onClick.AddListener( OnSpeedUp );
        m_BtnSpeedDown.onClick.AddListener( OnSpeedDown );

        m_TglReverseVertical.SetIsOnWithoutNotify( false );
        m_TglReverseHorizontal.SetIsOnWithoutNotify( false );
        m_TglEnableAutoCamera.SetIsOnWithoutNotify( false );
        m_TglSameTeamMatching.SetIsOnWithoutNotify( false );

        // Pushes the initial false state to any subscribers that registered before Start.
        ChangeReverseVertical.InvokeSafety( false );
        ChangeReverseHorizontal.InvokeSafety( false );
        ChangeEnableAutoCamera.InvokeSafety( false );
        ChangeSameTeamMatching.InvokeSafety( false );

        // The listeners are added only after the toggles are reset, so the reset plays no sound
        // and does not raise an event twice.
        m_TglReverseVertical.onValueChanged.AddListener( OnReverseVertical );
        m_TglReverseHorizontal.onValueChanged.AddListener( OnReverseHorizontal );
        m_TglEnableAutoCamera.onValueChanged.AddListener( OnEnableAutoCamera );
        m_TglSameTeamMatching.onValueChanged.AddListener( OnSameTeamMatching );

        m_SliderOpen = false;
        m_SliderBusy = false;

        // Reapplies the UI with the current EnableSetting value, which may have been set before
        // Start ran.
        SetSliderUI( EnableSetting, m_Spped );
    }

    private void OnDestroy()
    {
        m_BtnToggle.onClick.RemoveListener( ToggleSlider );
        m_BtnSpeedUp.onClick.RemoveListener( OnSpeedUp );
        m_BtnSpeedDown.onClick.RemoveListener( OnSpeedDown );

        m_TglReverseVertical.onValueChanged.RemoveListener( OnReverseVertical );
        m_TglReverseHorizontal.onValueChanged.RemoveListener( OnReverseHorizontal );
        m_TglEnableAutoCamera.onValueChanged.RemoveListener( OnEnableAutoCamera );
        m_TglSameTeamMatching.onValueChanged.RemoveListener( OnSameTeamMatching );
    }

    private void ToggleSlider()
    {
        // A click during an animation is ignored and does not flip m_SliderOpen.
        if (m_SliderBusy) return;

        m_SliderOpen = !m_SliderOpen;
        m_IsClick = true;
        if (m_SliderOpen)
        {
            m_SliderBusy = true;
            StartCoroutine( CoIn() );
        }
        else
        {
            m_SliderBusy = true;
            StartCoroutine( CoSliderOut() );
        }
    }

    private IEnumerator CoSliderForceClose()
    {
        // Waits for any open or close animation to finish, so that the triggers do not overlap.
        while (m_SliderBusy)
        {
            yield return null;
        }

        // Ends without animating if the panel is already closed.
        if (!m_SliderOpen) yield break;

        m_SliderBusy = true;
        m_SliderOpen = !m_SliderOpen;
        yield return CoSliderOut();
    }

    private IEnumerator CoIn()
    {
        // Waits one frame before setting the triggers.
        yield return null;

        // Clears any pending "out" trigger, so that it cannot fire after "in" and close the panel
        // again.
        m_AnimatorTop.ResetTrigger( "out" );
        m_AnimatorTop.SetTrigger( "in" );

        UJKAudio.PlaySfx( "SFX_SYS_WINDOW1" );

        // Gives the Animator a frame to act on the trigger before its state is polled.
        yield return null;

        // Stays suspended while a transition is in progress, or until the current state's
        // normalizedTime reaches 1. This means the open animation has played to its end.
        yield return new WaitWhile( () =>
        {
            if (m_AnimatorTop.GetNextAnimatorClipInfoCount( 0 ) != 0)
            {
                return true;
            }
            else if (m_AnimatorTop.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1f)
            {
                return true;
            }

            return false;
        } );

        m_SliderBusy = false;
    }

    /// <summary>
    /// isSoundoff skips the close sound, and CloseSlider passes it through.
    /// </summary>
    private IEnumerator CoSliderOut(bool isSoundoff = false)
    {
        yield return null;

        m_AnimatorTop.ResetTrigger( "in" );
        m_AnimatorTop.SetTrigger( "out" );
        if(!isSoundoff) 
        {
            UJKAudio.PlaySfx( "SFX_SYS_WINDOW2" );
        }
        
        yield return null;

        yield return new WaitWhile( () =>
        {
            if (m_AnimatorTop.GetNextAnimatorClipInfoCount( 0 ) != 0)
            {
                return true;
            }
            else if (m_AnimatorTop.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1f)
            {
                return true;
            }

            return false;
        } );

        m_SliderBusy = false;
    }

    private void OnTapBg()
    {
        // Closes the panel only when it is open and idle.
        if (m_SliderOpen && !m_SliderBusy)
        {
            m_SliderBusy = true;
            m_SliderOpen = false;
            StartCoroutine( CoSliderOut() );
        }
    }

    private void OnSpeedUp()
    {
        // At speed 10 the method returns without any change. SetSliderUI also disables the up
        // button at that value.
        if (m_Spped >= CAM_SPEED_MAX)
        {
            return;
        }

        ++m_Spped;
        SetSliderUI( m_EnableSetting, m_Spped );
        UpCameraSFX(m_Spped);
        m_IsClick = true;
    }

    private void OnSpeedDown()
    {
        if (m_Spped <= CAM_SPEED_MIN)
        {
            return;
        }

        --m_Spped;
        SetSliderUI( m_EnableSetting, m_Spped );
        DownCameraSFX(m_Spped);
        m_IsClick = true;
    }

    /// <summary>
    /// Refreshes the stepper and panel visibility from enableSetting and vol, and raises
    /// ChangeSpeed with vol on every call. For example, vol 1 disables the down button and enables
    /// the up button. The speed digits pass through ConvertFullWidthChar before they are displayed.
    /// </summary>
    private void SetSliderUI( bool enableSetting, int vol )
    {
        m_BtnToggle.interactable = enableSetting;
        m_ImgSpeedText.text = vol.ToString().ConvertFullWidthChar();
        m_BtnSpeedDown.interactable = vol != CAM_SPEED_MIN;
        m_BtnSpeedUp.interactable = vol != CAM_SPEED_MAX;
        // A disabled panel becomes fully transparent, and its toggle button cannot be clicked.
        m_CanvasGroup.alpha = enableSetting ? 1f : 0f;
        ChangeSpeed.InvokeSafety(vol);
    }

    private void OnReverseVertical( bool state )
    {
        // The first sound plays when the toggle turns on, the second when it turns off.
        UJKAudio.PlaySfx( state ? "SFX_SYS_INPUT2" : "SFX_SYS_CANCEL2" );
        ChangeReverseVertical.InvokeSafety( state );
        m_IsClick = true;
    }

    private void OnReverseHorizontal( bool state )
    {
        UJKAudio.PlaySfx( state ? "SFX_SYS_INPUT2" : "SFX_SYS_CANCEL2" );
        ChangeReverseHorizontal.InvokeSafety( state );
        m_IsClick = true;
    }

    private void OnEnableAutoCamera( bool state )
    {
        UJKAudio.PlaySfx( state ? "SFX_SYS_INPUT2" : "SFX_SYS_CANCEL2" );
        ChangeEnableAutoCamera.InvokeSafety( state );
        m_IsClick = true;
    }

    private void OnSameTeamMatching( bool state )
    {
        UJKAudio.PlaySfx( state ? "SFX_SYS_INPUT2" : "SFX_SYS_CANCEL2" );
        ChangeSameTeamMatching.InvokeSafety( state );
        m_IsClick = true;
    }

    private void UpCameraSFX(int value)
    {
        UJKAudio.PlaySfx( "SFX_SYS_CAMERA1" );
    }

    private void DownCameraSFX(int value)
    {
        UJKAudio.PlaySfx( "SFX_SYS_CAMERA2" );
    }

    public bool GetSliderOpen()
    {
        return m_SliderOpen;
    }

    public bool GetIsClick()
    {
        return m_IsClick;
    }

    public void ResetIsClick()
    {
        m_IsClick = false;
    }

    /// <summary>
    /// Starts the close animation without checking m_SliderBusy or m_SliderOpen, and marks the
    /// panel closed right away.
    /// </summary>
    public void CloseSlider(bool isSoundoff = false)
    {
        m_SliderBusy = true;
        StartCoroutine(CoSliderOut(isSoundoff));
        m_SliderOpen = false;
    } 

}
