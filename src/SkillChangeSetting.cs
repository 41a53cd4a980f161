/*
 * Wraps one toggle for automatic skill changing and raises ChangeAutoChangeSkill with its state.
 */
using ChaseGame;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class SkillChangeSetting : MonoBehaviour
{   
    [SerializeField] private Toggle m_TglAutoChangeSkill = default;
    public event System.Action<bool> ChangeAutoChangeSkill;
    public bool AutoChangeSkill
    {
        get => m_TglAutoChangeSkill.isOn;
        set
        {
            if (m_TglAutoChangeSkill.isOn != value)
            {
                // The toggle changes without notification, so OnAutoChangeSkill and its sound do
                // not run. The event is raised directly instead.
                m_TglAutoChangeSkill.SetIsOnWithoutNotify( value );
                ChangeAutoChangeSkill.InvokeSafety( value );
            }
        }
    }

    private void Start()
    {
        m_TglAutoChangeSkill.SetIsOnWithoutNotify( false );
        // Sends the initial false state to subscribers before the listener is attached, so no
        // sound plays at startup.
        ChangeAutoChangeSkill.InvokeSafety( false );
        m_TglAutoChangeSkill.onValueChanged.AddListener( OnAutoChangeSkill );
    }

    private void OnDestroy()
    {
        m_TglAutoChangeSkill.onValueChanged.RemoveListener( OnAutoChangeSkill );
    }

    private void OnAutoChangeSkill( bool state )
    {
        UJKAudio.PlaySfx( state ? "SFX_SYS_INPUT2" : "SFX_SYS_CANCEL2" );
        ChangeAutoChangeSkill.InvokeSafety( state );
    }
}
