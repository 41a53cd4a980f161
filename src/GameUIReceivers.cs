/*
 * Three receivers each connect a serialized UI component to an IGameUIEvent: SetEvent subscribes
 * that component's handlers to the matching events and ResetEvent removes the same handlers. Calls
 * should come in pairs, since with C# delegates each SetEvent adds the handlers again and each
 * ResetEvent removes one copy.
 */
using UnityEngine;

public class UIDownCountReceiver : MonoBehaviour, IUIReceiver
{
        [SerializeField]
        DownCountUI m_DownCount;

        public void SetEvent(IGameUIEvent e)
        {
                // If m_DownCount is not assigned in the inspector, binding its methods fails when
                // SetEvent runs.
                e.InitializeCharacters += m_DownCount.InitializeCharacters;
                e.OnDownPlayer += m_DownCount.OnDownPlayer;
                e.OnChangeRole += m_DownCount.OnChangeRole;
        }

        public void ResetEvent(IGameUIEvent e)
        {
                e.InitializeCharacters -= m_DownCount.InitializeCharacters;
                e.OnDownPlayer -= m_DownCount.OnDownPlayer;
                e.OnChangeRole -= m_DownCount.OnChangeRole;
        }
}

public class UIInfoPushButtonReceiver : MonoBehaviour, IUIReceiver
{
        [SerializeField]
        UIInfoPushButton infoPushButton;

        public void SetEvent(IGameUIEvent e)
        {
                // Start and end arrive as separate events, so calling ResetEvent between them
                // leaves the button in whatever state it last received.
                e.OnStartInfoPressButton += infoPushButton.StartEffect;
                e.OnEndInfoPressButton += infoPushButton.EndEffect;
        }

        public void ResetEvent(IGameUIEvent e)
        {
                e.OnStartInfoPressButton -= infoPushButton.StartEffect;
                e.OnEndInfoPressButton -= infoPushButton.EndEffect;
        }
}

public class UISadakoReceiver : MonoBehaviour, IUIReceiver
{
        [SerializeField]
        SadakoUI m_SadakoUI;

        public void SetEvent(IGameUIEvent e)
        {
                e.OnStartSadakoEffect += m_SadakoUI.StartEffect;
                e.OnEndSadakoEffect += m_SadakoUI.EndEffect;
                e.SetSadakoEffectAlpha += m_SadakoUI.SetAlpha;
        }

        public void ResetEvent(IGameUIEvent e)
        {
                e.OnStartSadakoEffect -= m_SadakoUI.StartEffect;
                e.OnEndSadakoEffect -= m_SadakoUI.EndEffect;
                e.SetSadakoEffectAlpha -= m_SadakoUI.SetAlpha;
        }
}
