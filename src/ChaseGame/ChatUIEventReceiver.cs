/*
 * Connects a chat balloon's OnChatReceived handler to chat events from either the matching screen
 * or the in-game UI, and disconnects it again. Each SetEvent and ResetEvent pair must get the same
 * event source. With no balloon assigned, every method does nothing.
 */
using UnityEngine;
namespace ChaseGame
{
    public class ChatUIEventReceiver : MonoBehaviour, IMatchingUIReceiver, IUIReceiver
    {
        [SerializeField]
        UIChatBalloon uiChat;

        #region マッチングUI
        public void SetEvent(IMatchingUIEvent e)
        {
            if (this.uiChat != null)
            {
                // Subscribing twice with the same source adds the handler twice, so each message
                // would reach the balloon twice.
                e.OnChatReceived += this.uiChat.OnChatReceived;
            }
        }


        public void ResetEvent(IMatchingUIEvent e)
        {
            if (this.uiChat != null)
            {
                e.OnChatReceived -= this.uiChat.OnChatReceived;
            }
        }
        #endregion

        #region Game中UI
        public void SetEvent(IGameUIEvent e)
        {
            if (this.uiChat != null)
            {
                e.OnChatReceived += this.uiChat.OnChatReceived;
            }
        }


        public void ResetEvent(IGameUIEvent e)
        {
            if (this.uiChat != null)
            {
                e.OnChatReceived -= this.uiChat.OnChatReceived;
            }
        }
        #endregion
    }
}
