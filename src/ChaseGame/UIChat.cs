/*
 * Controls the chat button panel. ChatInitialize sets up each button with its human-side and
 * oni-side chat IDs and a click handler. ChatUpdate switches the icons to the current role and
 * re-enables all buttons, and ChatEntry and ChatExit show and hide the panel through the animator.
 * A click on any button disables every button for one second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
    public class UIChat : MonoBehaviour
    {
        [SerializeField] List<ChatButton> chatButtons;
        [SerializeField] Animator animator;
        [SerializeField] GameObject obj;

        /// <summary>
        /// 操作バトルUIの入力メソッドリスナー。
        /// </summary>
        public IInputBattleUI InputBattleUI { private get; set; }


        // ----------------------------------------
        // Private Method

        void OnEnable()
        {
        }
        void OnDestroy()
        {
            // Releases every button through ChatFinalize when the panel is destroyed.
            ChatFinalize();
        }


        // ----------------------------------------
        // Public Method//Controller

        public void InitializeMyPlayerDetail(int idSp, int idGen, string skillNameSp, string skillNameGen, string skillExplSp, string skillExplGen, List<int> chatsHito, List<int> chatsOni)
        {
            // The handler forwards only the button index to InputBattleUI, which must be set
            // before any button is pressed; the skill arguments are not passed on here.
            ChatInitialize(chatsHito, chatsOni, (_index, _role, _id) => { InputBattleUI.ChatButtonPressed(_index); }, false);
        }
        public void InitializeCharacters(int PlayerInfoID, int PlayerID, int CharaID, string Name, ShogoParam Title, GameConstants.Role role, int downRemain)
        {
            // Only info slot 0 sets the button icons from its role.
            if (PlayerInfoID == 0)
            {
                ChatUpdate(role);
            }
        }
        public void OnGameStartGo()
        {
            ChatEntry();
        }
        public void OnChangeRole(GameConstants.Role role, int a)
        {
            ChatUpdate(role);
        }


        public void ChatInitialize(List<int> chatIdListHito, List<int> chatIdListOni, Action<int, GameConstants.Role, int> onClick, bool isSakasamaSolo)
        {
            // Buttons past the Hito list's length are not initialized, and chatIdListOni must be
            // at least as long as chatIdListHito.
            for (int i = 0; i < chatButtons.Count; i++)
            {
                if (i < chatIdListHito.Count)
                {
                    chatButtons[i].Init(chatIdListHito[i], chatIdListOni[i], i, onClick, false, isSakasamaSolo);
                    // Each initialized button also reports clicks to OnChatButtonCkick, which
                    // starts the cooldown.
                    chatButtons[i].AddListener(OnChatButtonCkick);
                }
            }
        }
        public void ChatFinalize()
        {
            // Calls Fin on every button, including those ChatInitialize skipped.
            foreach (var chatButton in chatButtons)
            {
                chatButton.Fin();
            }
        }
        public void ChatActive(bool isActive)
        {
            // SetActive is called only when the requested state differs from the current one.
            if (obj.activeSelf && !isActive)
            {
                obj.SetActive(isActive);
                return;
            }
            if (!obj.activeSelf && isActive)
            {
                obj.SetActive(isActive);
            }
        }
        public void ChatEntry()
        {
            // The object is activated before the "in" trigger so the animator runs.
            obj.SetActive(true);
            animator.SetTrigger("in");
        }
        public void ChatExit()
        {
            animator.SetTrigger("out");
        }
        public void ChatUpdate(GameConstants.Role role)
        {
            foreach (var chatButton in chatButtons)
            {
                chatButton.SetIcon(role, false);
            }
            // Re-enabling here ends a cooldown early; a running CoChatButtonDisable still
            // re-enables the buttons when its second ends.
            ClearChatButtonDisableFlag();
        }

        private void OnChatButtonCkick(int index, GameConstants.Role role, int id)
        {
            StartCoroutine(CoChatButtonDisable());
        }

        /// <summary>
        /// 一定時間ボタンを無効化
        /// </summary>
        IEnumerator CoChatButtonDisable()
        {
            SetChatButtonDisableFlag();
            // One second of scaled game time. Overlapping clicks start separate coroutines, and
            // the first to finish re-enables the buttons.
            yield return new WaitForSeconds(1f);
            ClearChatButtonDisableFlag();
        }

        /// <summary>
        /// チャットボタンの無効化フラグを立てる
        /// </summary>
        private void SetChatButtonDisableFlag()
        {
            foreach (var chatButton in chatButtons)
            {
                chatButton.SetEnable(false);
            }
        }

        /// <summary>
        /// チャットボタンの無効化フラグを解除する
        /// </summary>
        private void ClearChatButtonDisableFlag()
        {
            foreach (var chatButton in chatButtons)
            {
                chatButton.SetEnable(true);
            }
        }
    }
}
