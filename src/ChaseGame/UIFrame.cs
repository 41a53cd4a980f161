/*
 * Runs the in-match HUD: the timer and score display, per-player info panels, an assist message
 * sprite and a role info animation. Player panels are stored by slot, and sortIDs maps a player ID
 * to its slot. Slot 0 is the local player, whose start role sets myTeamRole. A role change arrives
 * first as OnRoleChangeHidden, which swaps the messages and roles and hides the role info. Then
 * OnChangeRoleEnd shows the new role info after m_RoleInfoWait seconds. Init must run before the
 * other calls, because it fills the message dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ChaseGame.UserData;

namespace ChaseGame
{
	public class UIFrame : MonoBehaviour
	{
        [SerializeField] private TextMeshProUGUI timeCountText;
        [SerializeField] private GameObject timeCountObj;

        [SerializeField] public ScoreUI scoreUI = null;
        [SerializeField] private GameObject scoreUIObj;
        [SerializeField] private Image infoText;

        public enum AssistMessageType
        {
            HitoStart = 0,
            HitoProgress = 1,
            Ghost = 2,
            Oni = 3
        }

        /// <summary>
        /// Seconds that CoRoleInfoIn waits before showing the new role info; 4 unless set in the
        /// inspector.
        /// </summary>
        [SerializeField] private int m_RoleInfoWait = 4;
        [SerializeField] private Image m_assistMessage;
        /// <summary>
        /// Init reads elements 1 to 4, so the array needs at least five entries.
        /// </summary>
        [SerializeField] private Sprite[] m_assistMessageSprite;

        Dictionary<AssistMessageType, Sprite> m_assistMessageDictionary;
        [SerializeField] private UIRole roleUI;
        [SerializeField] private Animator m_RoleInfoAnimator;

        enum ActionButtonExplainType
        {
            Attack,
            Recovery,
            None,
        }
        Dictionary<ActionButtonExplainType, Sprite> m_ActionButtonExplainSprites = new Dictionary<ActionButtonExplainType, Sprite>();

        [SerializeField] public List<PlayerInfo> playersInfo = null;
        public List<PlayerInfo> PlayersInfo { get { return playersInfo; } }
        public MyPlayerInfo myPlayerInfo = null;
        [SerializeField] public UIMiniMap uiMiniMap;
        [SerializeField] public UISakasamaInfo uiSakasamaInfo;

        /// <summary>
        /// Indexed by player ID and holds that player's panel slot. It is created lazily with six
        /// entries, so player IDs run from 0 to 5.
        /// </summary>
        int[] sortIDs;

        GameConstants.Role myTeamRole = GameConstants.Role.Chaser;

        [SerializeField] Sprite m_AttackExplainSprite;
        [SerializeField] Sprite m_RecoveryExplainSprite;
        [SerializeField] Sprite m_NoneExplainSprite;

        const int BEGINNER_PLAY_COUNT = 5;
        /// <summary>
        /// Whether the role info animator is used at all; this is decided once in Init.
        /// </summary>
        private bool m_IsYochanVisible = false;
        /// <summary>
        /// Becomes true once the timer drops below 150 and is never reset here. It selects the
        /// HitoProgress message over HitoStart.
        /// </summary>
        bool hitoProgress;

        public int GetsortID(int id)
        {
            return sortIDs[id];
        }
        public PlayerInfo GetSortedPlayerInfo(int id)
        {
            return playersInfo[sortIDs[id]];
        }

        public void SetSortedPlayerInfo(int playerID, int sortID)
        {
            if(sortIDs == null)
            {
                sortIDs = new int[6];
            }
            sortIDs[playerID] = sortID;
        }

        private int m_MyTeamChargedScore;
        private int m_RivalTeamChargedPower;
        private int m_MyScore;

        public void Init()
        {
            // 吹き出し画像をDictionaryに代入
            m_assistMessageDictionary = new Dictionary<AssistMessageType, Sprite>();
            m_assistMessageDictionary.Add(AssistMessageType.HitoStart, m_assistMessageSprite[1]);
            m_assistMessageDictionary.Add(AssistMessageType.HitoProgress, m_assistMessageSprite[2]);
            m_assistMessageDictionary.Add(AssistMessageType.Ghost, m_assistMessageSprite[3]);
            m_assistMessageDictionary.Add(AssistMessageType.Oni, m_assistMessageSprite[4]);
            scoreUI.Init();
            timeCountObj.SetActive(false);
            scoreUIObj.SetActive(false);

            LoadActionButtonExplain();

            // Hidden in Sakasama mode and after more than five plays: a PlayCount of 5 still shows
            // it, while 6 hides it.
            if (XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.Sakasama)
            {
                m_IsYochanVisible = false;
            }
            else if (XrpcDataManager.Instance.UserPlay.PlayCount > BEGINNER_PLAY_COUNT)
            {
                m_IsYochanVisible = false;
            }
            else
            {
                m_IsYochanVisible = true;
            }

            if (!m_IsYochanVisible)
            {
                m_RoleInfoAnimator.gameObject.SetActive(false);
            }
        }

        public void InitPlayerInfo(int infoID, 
                                   int playerID, 
                                   int charaID, 
                                   string name, 
                                   ShogoParam title,
                                   GameConstants.Role startRole, 
                                   int downRemain)
        {
            // Slots 0 to 2 pass true to Init, and slots 3 to 5 pass false.
            PlayersInfo[infoID].Init(playerID, name,title, charaID, infoID < 3, startRole);
            SetSortedPlayerInfo(playerID, infoID);

            // Only slot 0, the local player, sets the assist message, the role display and
            // myTeamRole.
            if (infoID == 0)
            {
                if (startRole == GameConstants.Role.Getter)
                {
                    ChangeAssistMessage(AssistMessageType.HitoStart);
                }
                else
                {
                    ChangeAssistMessage(AssistMessageType.Oni);
                }
                if (roleUI != null)
                {
                    roleUI.SetRole(startRole);
                    SetActionButtonExplain(startRole == GameConstants.Role.Getter ? ActionButtonExplainType.None : ActionButtonExplainType.Attack);
                }
                myTeamRole = startRole;
            }
        }

        public void UiEnter()
        {
            foreach (var player in playersInfo)
            {
                player.gameObject.SetActive(true);
            }

            if (XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.Sakasama)
            {
                int floorID = XrpcDataManager.Instance.UserCustomize.SelectFloorID;
                SakasamaTowerParam sakasamaTower = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(floorID);
                if (sakasamaTower.specialMode == SakasamaTowerParam.SPECIAL_TYPE.SOLO_ONI)
                {
                    // Hides panels from slot 1 upward, using the rule value whose rule type is 54.
                    // A value of 1 runs i up to 3 - 1 = 2, hiding slots 1 and 2; a value of 0
                    // hides slots 1 to 3.
                    for (int i = 1; i <= 3f - sakasamaTower.ruleValue[global::System.Array.FindIndex(sakasamaTower.ruleType, x => x == 54)]; i++)
                    {
                        playersInfo[i].gameObject.SetActive(false);
                    }
                }
            }
        }

        public void SetTimer(int timer)
        {
            timeCountText.text = CGPUtility.ReplaceToWideNumber(timer, "D");
            if (timer < 150)
            {
                hitoProgress = true;
                if (myTeamRole == GameConstants.Role.Getter)
                    ChangeAssistMessage(hitoProgress ? AssistMessageType.HitoProgress : AssistMessageType.HitoStart);
            }
        }

        public void ChangeAssistMessage(AssistMessageType message)
        {
            if (m_assistMessage == null)
            {
                return;
            }

            // Init must have run first; after it, every AssistMessageType value has an entry.
            m_assistMessage.sprite = m_assistMessageDictionary[message];
        }

        public void OnDown()
        {
            ChangeAssistMessage(AssistMessageType.Ghost);
            SetActionButtonExplain(ActionButtonExplainType.None);
        }

        public void OnRecoveryPlayer(int receivedPlayyerId,int sendPlayerId)
        {
            // Only a recovery of the player in slot 0 restores the human message.
            if (GetsortID(receivedPlayyerId) == 0)
                ChangeAssistMessage(hitoProgress ? AssistMessageType.HitoProgress : AssistMessageType.HitoStart);
        }

        public void OnChangeRoleStart(GameConstants.Role role)
        {
        }

        public void OnRoleChangeHidden(GameConstants.Role role, int downRemain = 3)
        {
            if (role == GameConstants.Role.Chaser)
            {
                ChangeAssistMessage(AssistMessageType.Oni);
            }
            else
            {
                ChangeAssistMessage(hitoProgress ? AssistMessageType.HitoProgress : AssistMessageType.HitoStart);
            }

            myTeamRole = role;

            SetActionButtonExplain(role == GameConstants.Role.Getter ? ActionButtonExplainType.None : ActionButtonExplainType.Attack);

            foreach (var player in PlayersInfo)
            {
                player.ChangeRole(role);
            }
            if (roleUI != null)
            {
                roleUI.SetRole(role);
            }


            // Hides the current role info so that CoRoleInfoIn can show the new one later.
            HideRoleInfo();
        }

        public void OnChangeRoleEnd(GameConstants.Role role)
        {
            StartCoroutine(CoRoleInfoIn(role));
        }

        private IEnumerator CoRoleInfoIn(GameConstants.Role role)
        {
            yield return new WaitForSeconds(m_RoleInfoWait);

            // This still fires when the role is unchanged, because HideRoleInfo set the last
            // trigger name to "out".
            UpdateRoleInfo(role, false);
        }

        public void OnChangeRoleFinished(GameConstants.Role role)
        {
        }

        private string m_RoleInfoTriggerName;
        private void HideRoleInfo()
        {
            // Skips when nothing has been shown yet or the info is already out, so "out" is not
            // set twice.
            if (m_IsYochanVisible && !string.IsNullOrEmpty(m_RoleInfoTriggerName) && m_RoleInfoTriggerName.CompareTo("out") != 0)
            {
                // Clears any pending in-triggers first, so a queued one cannot play after "out".
                m_RoleInfoAnimator?.ResetTrigger("oni_in_01");
                m_RoleInfoAnimator?.ResetTrigger("oni_in_02");
                m_RoleInfoAnimator?.ResetTrigger("hito_in_01");
                m_RoleInfoAnimator?.ResetTrigger("hito_in_02");
                m_RoleInfoAnimator?.ResetTrigger("hito_in_03");
                m_RoleInfoAnimator?.SetTrigger("out");
                m_RoleInfoTriggerName = "out";
            }
        }

        private void UpdateRoleInfo(GameConstants.Role role, bool withOut)
        {
            string name = null;

            // A Chaser picks by the rival score, where 1000 or more gives oni_in_02. Otherwise, a
            // team score of 1000 or more gives hito_in_03, and an own score above 1 gives
            // hito_in_02; for example, a team score of 800 and an own score of 2 give hito_in_02.
            // Anything else gives hito_in_01.
            if (role == GameConstants.Role.Chaser)
            {
                if (m_RivalTeamChargedPower >= 1000)
                {
                    name = "oni_in_02";
                }
                else
                {
                    name = "oni_in_01";
                }
            }
            else if (m_MyTeamChargedScore >= 1000)
            {
                name = "hito_in_03";
            }
            else if (m_MyScore > 1)
            {
                name = "hito_in_02";
            }
            else
            {
                name = "hito_in_01";
            }

            if (m_IsYochanVisible)
            {
                // Fires only when the trigger changes, so repeated score updates with the same
                // outcome leave the animation alone.
                if (string.IsNullOrEmpty(m_RoleInfoTriggerName) || m_RoleInfoTriggerName.CompareTo(name) != 0)
                {
                    HideRoleInfo();
                    m_RoleInfoAnimator?.SetTrigger(name);
                    m_RoleInfoTriggerName = name;
                }
            }
        }

        public void PlayCheckFukidashi(int playerID)
        {
            // The player ID is mapped to its panel through sortIDs.
            GetSortedPlayerInfo(playerID).PlayCheckFukidashi();
        }
        public void PlaySkillFukidashi(int playerID)
        {
            GetSortedPlayerInfo(playerID).PlaySkillFukidashi();
        }

        public void SetBuffIcon(int playerID, List<Sprite> buffImages)
        {
            GetSortedPlayerInfo(playerID).SetBuffIcon(buffImages);
        }

        public void OnScoreChange(int myTeamScore, int rivalTeamScore)
        {
            m_MyTeamChargedScore = myTeamScore;
            m_RivalTeamChargedPower = rivalTeamScore;
            // Stores both team values and re-picks the role info trigger; it fires only if the
            // choice changed.
            UpdateRoleInfo(myTeamRole, true);
        }

        public void OnChangeMyScore(int score)
        {
            m_MyScore = score;
            UpdateRoleInfo(myTeamRole, true);
        }

        // Ready画像
        public void OnGameStartReady()
        {
            // Status 1 on the root animator. The timer and score stay shown from here until the
            // goal cut scene or a draw.
            GetComponent<Animator>().SetInteger("status", 1);
            timeCountObj.SetActive(true);
            scoreUIObj.SetActive(true);
        }

        // Go画像&ゲーム計測開始。
        public void OnGameStartGo()
        {
            StartCoroutine(CoGameStartGo());
        }

        private IEnumerator CoGameStartGo()
        {
            // Waits 1.8 seconds in total before the first role info appears.
            yield return new WaitForSeconds(1.1f);
            yield return new WaitForSeconds(0.7f);

            UpdateRoleInfo(myTeamRole, false);
        }

        private void LoadActionButtonExplain()
        {
            m_ActionButtonExplainSprites.Add(ActionButtonExplainType.Attack, m_AttackExplainSprite);
            m_ActionButtonExplainSprites.Add(ActionButtonExplainType.Recovery, m_RecoveryExplainSprite);
            m_ActionButtonExplainSprites.Add(ActionButtonExplainType.None, m_NoneExplainSprite);
        }

        private void SetActionButtonExplain(ActionButtonExplainType type)
        {
        }

        void UpdateAlert(Animator animator, ref bool now, bool request)
        {
            // Fires a trigger only on a change of state: "out" when going from shown to hidden,
            // "in" the other way. It updates now through the ref.
            if (now && !request)
            {
                animator.SetTrigger("out");
                now = request;
            }
            else if (!now & request)
            {
                animator.SetTrigger("in");
                now = request;
            }
        }

        // 【ゲーム結果画面】勝敗演出開始。
        public void OnGoalCutScene(GameConstants.WINTYPE a)
        {
            // Status 4 ends the HUD and hides the timer and score.
            GetComponent<Animator>().SetInteger("status", 4);
            timeCountObj.SetActive(false);
            scoreUIObj.SetActive(false);
        }

        public void OnGameEnd(GameConstants.WINTYPE wt, GameConstants.SETTLETYPE a)
        {
            // Only a draw ends the HUD here; other outcomes leave it unchanged.
            if (wt == GameConstants.WINTYPE.DRAW)
            {
                GetComponent<Animator>().SetInteger("status", 4);
                timeCountObj.SetActive(false);
                scoreUIObj.SetActive(false);
            }
        }
    }
} //namespace chasegame
