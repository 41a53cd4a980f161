/*
 * Shows up to three player info panels and their chat balloons during a role change, mapping
 * player IDs to panel slots through sortIDs. InitializeCharacters fills a panel and records the
 * player's slot. OnRoleChangeStart switches panels to the new role and, after a delay, allows
 * panels to open. A received chat shows a balloon and, while the role change is active, opens that
 * slot's panel and adds three seconds to its countdown. Update runs the countdowns down and closes
 * a panel when its time ends. OnChangeRoleEnd hides all three panels and clears the client slot's
 * balloon.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// 役割交代用のチャット＆キャラクター名表示UI
    /// </summary>
    public class RoleChangeChatUI : MonoBehaviour
    {
        /// <summary>
        /// Panel slots are indexed 0 to 2, and playersInfoAnim and chatBalloons use the same order.
        /// </summary>
        [SerializeField] List<PlayerInfo> playersInfo;
        [SerializeField] List<Animator> playersInfoAnim;
        [SerializeField] List<UIChatBalloon> chatBalloons;
        /// <summary>
        /// Remaining seconds each of the three slots stays open; 0 means idle.
        /// </summary>
        private List<float> waitTimer = new List<float>() { 0, 0, 0 };
        /// <summary>
        /// Set by WaitChangeRoleStart after its delay and cleared by OnChangeRoleEnd; chats open
        /// panels only while it is true.
        /// </summary>
        bool isRoleChanging = false;
        /// <summary>表示位置の入れ替えに使うID</summary>
        private int[] sortIDs;
        /// <summary>プレイヤー情報（上の方の表示位置）</summary>
        private const int INFO_INDEX_CLIENT = 0;
        /// <summary>チャットを読む時間</summary>
        private const float WAIT_TIMER = 3f;

        /// <summary>
        /// Requires SetSortedPlayerInfo to have run at least once, because sortIDs stays null until
        /// then.
        /// </summary>
        public int GetSortID(int id)
        {
            return sortIDs[id];
        }

        /// <summary>
        /// Resolves a player ID to its panel: a player mapped to slot 1 returns playersInfo[1].
        /// </summary>
        public PlayerInfo GetSortedPlayerInfo(int id)
        {
            return playersInfo[sortIDs[id]];
        }

        public void SetSortedPlayerInfo(int playerID, int sortID)
        {
            if (sortIDs == null)
            {
                // Six entries, so player IDs 0 to 5 are accepted; a larger ID throws an index
                // exception.
                sortIDs = new int[6];
            }
            sortIDs[playerID] = sortID;
        }


        /// <summary>
        /// キャラクターを初期化する
        /// </summary>
        public void InitializeCharacters(int infoID, int playerID, int charaID, string name, ShogoParam title, GameConstants.Role startRole, int downRemain)
        {
            // Only slots 0 to 2 have panels, but higher infoIDs still get a sort ID so their chats
            // can be routed and then ignored.
            if (infoID < 3)
            {
                PlayerInfo info = playersInfo[infoID];
                if (info != null)
                {
                    info.Init(playerID, name, title, charaID, true, startRole, () => { });
                }
            }
            SetSortedPlayerInfo(playerID, infoID);
        }

        /// <summary>
        /// 役割交代開始前
        /// </summary>
        /// <param name="role">変更後の自分の役割</param>
        public void OnRoleChangeStart(GameConstants.Role role)
        {
            // Null slots are skipped, so a partly filled playersInfo list is tolerated.
            foreach (PlayerInfo info in playersInfo)
            {
                if (info != null)
                {
                    info.ChangeRole(role);
                }
            }
            // Panels cannot open until this coroutine sets isRoleChanging.
            StartCoroutine(WaitChangeRoleStart());
        }

        /// <summary>
        /// 役割交代を開始するやつ
        /// </summary>
        private global::System.Collections.IEnumerator WaitChangeRoleStart()
        {
            float timestamp = Time.time;
            // Waits 3 / 1.125 ≈ 2.67 seconds, measured in scaled game time.
            while ((Time.time - timestamp) < (3f / 1.125f))
            {
                yield return null;
            }
            isRoleChanging = true;
        }


        /// <summary>
        /// チャットを受け取った時
        /// </summary>
        public void OnChatReceived(int playerID, int chatID)
        {
            int infoIndex = GetSortID(playerID);

            // The client's own chats show only during the role change and pass no voice callback.
            if (infoIndex == INFO_INDEX_CLIENT)
            {
                if (isRoleChanging)
                {
                    chatBalloons[infoIndex].ShowChat(chatID, null);
                    if (isRoleChanging)
                    {
                        BaseOpen(infoIndex);
                    }
                }
            }
            else if (infoIndex < 3)
            {
                // Other slots show the chat at any time and pass a callback that plays ChatVoice
                // for that player and chat; players mapped to 3 or above are dropped.
                chatBalloons[infoIndex].ShowChat(chatID, () => ChatVoice.Play(playerID, chatID));
                if (isRoleChanging)
                {
                    BaseOpen(infoIndex);
                }
            }
        }

        /// <summary>
        /// 役割交代が終わったら
        /// </summary>
        public void OnChangeRoleEnd(GameConstants.Role role)
        {
            // Cleared first, so any countdown that expires afterwards in Update force-closes its
            // panel instead of animating it out.
            isRoleChanging = false;
            for (int infoIndex = 0; infoIndex < 3; infoIndex++)
            {
                // Hides all three panels even if countdowns are still running; those countdowns
                // fire another force-close when they expire.
                BaseForceClose(infoIndex);

                // 自分の役割の際、次の役割交代開始時に残っていると嫌なので、その前にボックスとチャットのオブジェクトを非表示にしておく。
                if (infoIndex == INFO_INDEX_CLIENT)
                {
                    // Only the client slot's balloon is released and its countdown zeroed; the
                    // other slots keep their timers.
                    chatBalloons[infoIndex].ReleaseChat();
                    waitTimer[infoIndex] = 0;
                }
            }
        }

        void Update()
        {
            // Two chats in one slot give 3 + 3 = 6 seconds. Once deltaTime has consumed them, the
            // timer reaches 0 or below, is clamped to 0, and the panel closes once.
            for(int i=0; i<3; i++)
            {
                if (waitTimer[i] > 0)
                {
                    waitTimer[i] -= Time.deltaTime;
                    if (waitTimer[i] <= 0f)
                    {
                        waitTimer[i] = 0;
                        if (isRoleChanging)
                        {
                            BaseClose(i);
                        }
                        else
                        {
                            BaseForceClose(i);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// BaseObjectをopenさせる
        /// </summary>
        private void BaseOpen(int index)
        {
            // Only a chat arriving at an idle slot fires "in". Later chats while the panel is open
            // just add WAIT_TIMER, so the panel is not re-triggered.
            if (waitTimer[index] <= 0f)
            {
                // Clearing pending "out" and "no" triggers stops a queued close from firing right
                // after the open.
                playersInfoAnim[index].ResetTrigger("out");
                playersInfoAnim[index].ResetTrigger("no");
                playersInfoAnim[index].SetTrigger("in");
            }
            waitTimer[index] += WAIT_TIMER;
        }
        /// <summary>
        /// BaseObjectをcloseさせる
        /// </summary>
        private void BaseClose(int index)
        {
            // Animated close, used when a countdown ends during the role change.
            playersInfoAnim[index].ResetTrigger("in");
            playersInfoAnim[index].ResetTrigger("no");
            playersInfoAnim[index].SetTrigger("out");
        }

        /// <summary>
        /// BaseObjectを非表示にする
        /// </summary>
        private void BaseForceClose(int index)
        {
            // Immediate hide, used outside the role change and at its end.
            playersInfoAnim[index].ResetTrigger("out");
            playersInfoAnim[index].ResetTrigger("in");
            playersInfoAnim[index].SetTrigger("no");
        }
    }
}
