/*
 * Drives a headphone volume panel. Update polls the headphone input to switch between Disable and
 * Enable modes. A volume stepper from 0 to 13 writes to the AmpVolume output while a headphone is
 * connected. The panel opens and closes through Animator "in" and "out" triggers. m_SliderBusy
 * blocks overlapping animations and also delays mode changes until an animation ends. m_SliderOpen
 * and m_IsClick are exposed for SettingCloseTimer, which closes the panel after a period without
 * input.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public class HeadPhonesSetting : MonoBehaviour
{
    [SerializeField] private Animator m_AnimatorTop = default;
    /// <summary>
    /// Level bars. Bar i is shown when i is below the volume, so volume 3 shows bars 0, 1 and 2.
    /// </summary>
    [SerializeField] private Image[] m_ImgVolumeLine = default;
    [SerializeField] private Image m_ImgVolumeText = default;
    /// <summary>
    /// Indexed directly by the volume, so it needs one sprite for each value from 0 to 13, which is
    /// 14 sprites.
    /// </summary>
    [SerializeField] private Sprite[] m_SprVolumeTextOrg = default;
    [SerializeField] private Button m_BtnVolumeUp = default;
    [SerializeField] private Button m_BtnVolumeDown = default;
    [SerializeField] private Button m_BtnOn = default;
    [SerializeField] private Button m_BtnOff = default;
    [SerializeField] private GameObject m_ObjBtnNo = default;
    [SerializeField] private GameObject m_ObjBtnOn = default;
    [SerializeField] private GameObject m_ObjBtnOff = default;
    [SerializeField] private CanvasGroup m_CanvasGroup = default;

    private bool m_EnableSetting;
    private int m_Volume;
    /// <summary>
    /// Disable means no headphone is detected, and Enable means a headphone is connected.
    /// </summary>
    private Mode m_Mode;

    private bool m_SliderOpen;
    private bool m_SliderBusy;
    private bool m_IsClick;

    public event System.Action HeadphoneOn;
    public event System.Action HeadphoneOff;
    public event System.Action<int> ChangeVolume;

    public int volume
    {
        get => m_Volume;
        set
        {
            m_Volume = value;

            // The output and the UI update only while a headphone is connected. ChangeVolume is
            // raised in both modes.
            if (m_Mode == Mode.Enable)
            {
                UJKIO.SetInt( IntOutputType.AmpVolume, m_Volume );
                SetVolumeUI( m_Mode, m_EnableSetting, m_Volume );
            }

            ChangeVolume.InvokeSafety( m_Volume );
        }
    }

    public bool EnableSetting
    {
        get => m_EnableSetting;
        set
        {
            if ((m_EnableSetting && !value) || (!m_EnableSetting && value))
            {
                m_EnableSetting = value;

                // Rewrites the AmpVolume output whenever the enabled state changes, whatever the
                // current mode.
                UJKIO.SetInt( IntOutputType.AmpVolume, m_Volume );
                SetVolumeUI( m_Mode, m_EnableSetting, m_Volume );

                if (!m_EnableSetting)
                {
                    StartCoroutine( CoSliderForceClose() );
                }
            }
        }
    }

    private void Start()
    {
        // Starts silent and in Disable mode, with only the "no headphone" button object shown.
        m_Volume = 0;
        UJKIO.SetInt( IntOutputType.AmpVolume, m_Volume );

        // The On and Off buttons both open and close the same volume slider.
        m_BtnOn.onClick.AddListener( ToggleVolumeSlider );
        m_BtnOff.onClick.AddListener( ToggleVolumeSlider );
        m_BtnVolumeUp.onClick.AddListener( OnVolumeUp );
        m_BtnVolumeDown.onClick.AddListener( OnVolumeDown );

        m_ObjBtnNo.SetActive( true );
        m_ObjBtnOn.SetActive( false );
        m_ObjBtnOff.SetActive( false );

        m_Mode = Mode.Disable;
        SetVolumeUI( m_Mode, EnableSetting, m_Volume );

        m_SliderOpen = false;
        m_SliderBusy = false;
    }

    private void OnDestroy()
    {
        m_BtnOn.onClick.RemoveListener( ToggleVolumeSlider );
        m_BtnOff.onClick.RemoveListener( ToggleVolumeSlider );
        m_BtnVolumeUp.onClick.RemoveListener( OnVolumeUp );
        m_BtnVolumeDown.onClick.RemoveListener( OnVolumeDown );
    }

    private void Update()
    {
        if(m_Mode == Mode.Disable)
        {
            // A connection is handled only while no animation is running, so the mode switch waits
            // until the animation finishes. On connect, the volume is set to 1.
            if(UJKIO.GetBoolean(BooleanInputType.Headphone) && !m_SliderBusy)
            {
                m_Mode = Mode.Enable;
                m_Volume = 1;
                SetVolumeUI(m_Mode,m_EnableSetting,m_Volume);
                UJKIO.SetInt(IntOutputType.AmpVolume, m_Volume);
                HeadphoneOn.InvokeSafety();
            }
        }
        else
        {
            if(!UJKIO.GetBoolean(BooleanInputType.Headphone) && !m_SliderBusy)
            {
                m_Mode = Mode.Disable;
                SetVolumeUI(m_Mode, m_EnableSetting, m_Volume);
                // An open slider is closed when the headphone is removed. m_Volume is kept, but
                // the UI falls back to the "no headphone" button.
                if(m_SliderOpen)
                {
                    m_SliderOpen = false;
                    m_SliderBusy = true;
                    StartCoroutine(CoVolumeSliderOut());
                }
                HeadphoneOff.InvokeSafety();
            }
        }
    }
    private void SetVolumeUI( Mode mode, bool enableSetting, int vol )
    {
        for (var i = 0; i < m_ImgVolumeLine.Length; i++)
        {
            m_ImgVolumeLine[i].enabled = i < vol;
        }

        m_ImgVolumeText.sprite = m_SprVolumeTextOrg[vol];
        m_ImgVolumeText.enabled = enableSetting;

        if (mode == Mode.Enable)
        {
            m_ObjBtnNo.SetActive( false );
            // In Enable mode the On object is shown for volumes above 0 and the Off object at 0.
            // For example, volume 0 shows Off.
            m_ObjBtnOn.SetActive( vol > 0 );
            m_ObjBtnOff.SetActive( vol == 0 );
        }
        else
        {
            m_ObjBtnNo.SetActive( true );
            m_ObjBtnOn.SetActive( false );
            m_ObjBtnOff.SetActive( false );
        }

        m_BtnOn.interactable = enableSetting;
        m_BtnOff.interactable = enableSetting;

        m_CanvasGroup.alpha = enableSetting ? 1f : 0f;
    }

    private void OnVolumeUp()
    {
        // Caps the volume at 13. Going through the volume property also writes the output and
        // raises ChangeVolume.
        if (volume >= 13)
        {
            return;
        }
        
        m_IsClick = true;
        ++volume;
    }

    private void OnVolumeDown()
    {
        if (volume <= 0)
        {
            return;
        }
        
        m_IsClick = true;
        --volume;
    }

    private void ToggleVolumeSlider()
    {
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
            StartCoroutine( CoVolumeSliderOut() );
        }
    }

    private IEnumerator CoSliderForceClose()
    {
        while (m_SliderBusy)
        {
            yield return null;
        }

        if (!m_SliderOpen) yield break;

        m_SliderBusy = true;
        m_SliderOpen = !m_SliderOpen;
        yield return CoVolumeSliderOut();
    }

    private IEnumerator CoIn()
    {
        // Unlike CameraSpeedSetting.CoIn, the triggers are set before the first yield, and the
        // sound plays one frame later.
        m_AnimatorTop.ResetTrigger( "out" );
        m_AnimatorTop.SetTrigger( "in" );

        yield return null;

        UJKAudio.PlaySfx( "SFX_SYS_WINDOW1" );

        // Stays suspended while a transition is in progress, or until the state's normalizedTime
        // reaches 1.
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

    private IEnumerator CoVolumeSliderOut(bool isSoundoff = false)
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
        if (m_SliderOpen && !m_SliderBusy)
        {
            m_SliderBusy = true;
            m_SliderOpen = false;
            StartCoroutine( CoVolumeSliderOut() );
        }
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
    /// Starts the close animation without checking the current state. isSoundoff suppresses the
    /// close sound.
    /// </summary>
    public void CloseSlider(bool isSoundoff = false)
    {
        m_SliderBusy = true;
        StartCoroutine(CoVolumeSliderOut(isSoundoff));
        m_SliderOpen = false;
    }

    private enum Mode
    {
        Disable,
        Enable,
    
    }

}
