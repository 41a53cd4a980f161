/*
 * Shows one player's chat balloon. A chat ID is looked up in master data, and a base sprite and a
 * text sprite are loaded into two images. Once both loaders have been yielded, a callback runs and
 * the animator's "in" trigger fires. Init must set the animator first, because ReleaseChat and the
 * coroutine both use it; OnEnable does this and then clears any balloon. Each new chat releases
 * the previous loaders before loading.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace ChaseGame
{
    public class UIChatBalloon : MonoBehaviour
    {
        private const int INVALID_PLAYER_ID = -1;

        /// <summary>
        /// -1 means no player is assigned yet; SetPlayerID sets the player whose chats this balloon
        /// shows.
        /// </summary>
        private int PlayerID = INVALID_PLAYER_ID;
        [SerializeField] private bool IsRight;
        private Animator ChatAnim;
        private ContentsAssetLoadOperator<Sprite> ChatBaseLoader;
        private ContentsAssetLoadOperator<Sprite> ChatTextLoader;
        [SerializeField] private Image Base;
        [SerializeField] private Image Chat;

        public void Init()
        {
            ChatAnim = GetComponent<Animator>();
            ChatAnim.SetBool("direction_right", IsRight);
        }

        public void OnChatReceived(int playerID, int chatID)
        {
            // Chats for other players are ignored, and so are chats while the balloon is inactive
            // in the hierarchy. The voice is passed as the start callback, so it plays only after
            // both sprite loaders have been yielded.
            if (PlayerID == playerID && gameObject.activeInHierarchy)
                ShowChat(chatID, () => ChatVoice.Play(playerID, chatID));
        }

        public void ShowChat(int chatID, global::System.Action startCallback = null)
        {
            if (ChatBaseLoader != null || ChatTextLoader != null)
            {
                // This runs before the lookup, so an unknown chat ID still clears the old balloon
                // and leaves nothing shown.
                ReleaseChat();
            }

            var ChatMasterData = MasterDataManager.LoadMasterData().ChatData;
            if (ChatMasterData.Find(chatID) == null) return;
            var chatData = ChatMasterData.Find(chatID);


            // The base texture takes a side suffix: a baseImagePath of "name" on a right balloon
            // loads "Textures/ChatBase/name_right.png".
            ChatBaseLoader = ContentsAssetLoader.LoadUIAsset<Sprite>(
                "ChatItem",
                "Textures/ChatBase/" + chatData.baseImagePath + (IsRight ? "_right" : "_left") + ".png");
            ChatBaseLoader.completed += (a) => { Base.sprite = ChatBaseLoader.resource; };
            ChatTextLoader = ContentsAssetLoader.LoadUIAsset<Sprite>(
                "ChatItem",
                "Textures/ChatText/" + chatData.textImagePath + ".png");
            ChatTextLoader.completed += (b) => { Chat.sprite = ChatTextLoader.resource; };

            StartCoroutine(ChatCoroutine(startCallback));
        }

        public void SetPlayerID(int playerID)
        {
            PlayerID = playerID;
        }

        private IEnumerator ChatCoroutine(global::System.Action callback)
        {
            yield return ChatBaseLoader;
            yield return ChatTextLoader;

            CallbackUtil.InvokeSafety(callback);
            ChatAnim.SetTrigger("in");
        }

        public void ReleaseChat()
        {
            if (ChatAnim.isActiveAndEnabled)
            {
                // Jumps the animator to the start of the "chat_no" state, but only while it is
                // active and enabled.
                ChatAnim.Play("chat_no", 0, 0f);
            }

            if (ChatBaseLoader != null)
            {
                ChatBaseLoader.Release();
                ChatBaseLoader = null;
            }

            if (ChatTextLoader != null)
            {
                ChatTextLoader.Release();
                ChatTextLoader = null;
            }
        }

        void OnEnable()
        {
            Init();
            ReleaseChat();
        }

        void OnDestroy()
        {
            ReleaseChat();
        }
    }
}
