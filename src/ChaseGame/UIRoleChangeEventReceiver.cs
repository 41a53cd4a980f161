/*
 * Subscribes the role-change banner and the role-change chat panel to IGameUIEvent. The start and
 * end of a role change reach both panels. Own-character setup and the ready, go and over-time
 * signals reach only the banner. Full character setup and chat messages reach only the chat panel.
 */
using ChaseGame;
using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// ロールが変わった時のUI表示イベントを受け取る
    /// </summary>
    public class UIRoleChangeEventReceiver : MonoBehaviour, IUIReceiver
    {
        [SerializeField]
        RoleChangeUI uiRoleChange;
        [SerializeField]
        RoleChangeChatUI uiRoleChangeChat;

        public void SetEvent(IGameUIEvent e)
        {
            e.InitializeMyCharacter += uiRoleChange.Init;
            e.OnChangeRoleStart += uiRoleChange.PlayInAnimation;
            e.OnChangeRoleEnd += uiRoleChange.PlayOutAnimation;
            e.OnRoleChangeStartReady += uiRoleChange.OnRoleChangeStartReady;
            e.OnRoleChangeStartGo += uiRoleChange.OnRoleChangeStartGo;

            e.InitializeCharacters += uiRoleChangeChat.InitializeCharacters;
            e.OnChangeRoleStart += uiRoleChangeChat.OnRoleChangeStart;
            e.OnChangeRoleEnd += uiRoleChangeChat.OnChangeRoleEnd;
            e.OnChatReceived += uiRoleChangeChat.OnChatReceived;

            e.OnFailedOverTime += uiRoleChange.PlayInAnimationOverTime;
		}

        /// <summary>
        /// Removes, one for one, the same ten handlers that SetEvent adds; a handler added there
        /// but not removed here stays attached to the event source after this receiver is reset.
        /// </summary>
        public void ResetEvent(IGameUIEvent e)
        {
            e.InitializeMyCharacter -= uiRoleChange.Init;
            e.OnChangeRoleStart -= uiRoleChange.PlayInAnimation;
            e.OnChangeRoleEnd -= uiRoleChange.PlayOutAnimation;
            e.OnRoleChangeStartReady -= uiRoleChange.OnRoleChangeStartReady;
            e.OnRoleChangeStartGo -= uiRoleChange.OnRoleChangeStartGo;

            e.InitializeCharacters -= uiRoleChangeChat.InitializeCharacters;
            e.OnChangeRoleStart -= uiRoleChangeChat.OnRoleChangeStart;
            e.OnChangeRoleEnd -= uiRoleChangeChat.OnChangeRoleEnd;
            e.OnChatReceived -= uiRoleChangeChat.OnChatReceived;

            e.OnFailedOverTime -= uiRoleChange.PlayInAnimationOverTime;
		}

    }
}
