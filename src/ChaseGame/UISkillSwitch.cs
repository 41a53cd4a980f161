/*
 * Runs the button that flips between the unique and common skill, the two sets of name labels and
 * icons it shows, and the markers for a skill that is not allowed. InitializeMyPlayerDetail leads
 * to SkillSwitchInitialize, which fills the labels, starts the icon loads and adds the click
 * handler. A click asks for the skill opposite to selectSkill, but selectSkill changes only when
 * SkillSwitchChange is called. IsTriggerEnable gates clicks: role and init events set it, and a
 * down count of zero clears it. SkillSwitchFinalize releases the icon loads and the click handler,
 * and both initialisation and OnDestroy call it.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using TMPro;

namespace ChaseGame
{
    public class UISkillSwitch : MonoBehaviour
    {
        public IInputBattleUI InputBattleUI { private get; set; } = null;

        [SerializeField]
        private UnityEngine.UI.Button skillButtonSwitch = null;
        [SerializeField]
        private Animator skillButtonSwitchAnim = null;
        [SerializeField]
        private UnityEngine.UI.Image sakasamaSealImg = null;
        /// <summary>
        /// Every paired label, marker and image array is walked for indices 0 and 1, so each needs
        /// at least two entries.
        /// </summary>
        private static readonly int SWITCH_COUNT = 2;
        [SerializeField] private TextMeshProUGUI[] skillNameUnique = null;
        [SerializeField] private TextMeshProUGUI[] skillNameCommon = null;
        [SerializeField] private GameObject[] skillUseNgUnique = null;
        [SerializeField] private GameObject[] skillUseNgCommon = null;
        [SerializeField] private UnityEngine.UI.Image[] skillImageUnique = null;
        [SerializeField] private UnityEngine.UI.Image[] skillImageCommon = null;
        [SerializeField] private GameObject skillObject = null;
        /// <summary>
        /// The skill the switch currently shows. A click requests the other one and leaves this
        /// field unchanged.
        /// </summary>
        GameConstants.Skill selectSkill;

        public event UnityAction<GameConstants.Skill> SkillChangeButtonCallback;
        float skillNameSize;
        ContentsAssetLoadOperator<Sprite> mainSkillIconAsset;
        ContentsAssetLoadOperator<Sprite> subSkillIconAsset;
        /// <summary>
        /// Clicks do nothing while this is false. It starts false and is set by the infoID 0
        /// initialisation or by a Chaser role update.
        /// </summary>
        private bool IsTriggerEnable;

        void Awake()
        {
            // The first unique label's width is the fit limit for all four name labels.
            skillNameSize = skillNameUnique[0].rectTransform.sizeDelta.x;
        }

        void OnDestroy()
        {
            Debug.Log($"{GetType()} OnDestroy");
            SkillSwitchFinalize();

            // Setting the event to null drops every subscriber, so nothing outside this object is
            // called after it is destroyed.
            SkillChangeButtonCallback = null;
        }

        public void InitializeCharacters(int infoID, int playerID, int charaID, string name, ShogoParam title, GameConstants.Role startRole, int downRemain)
        {
            if (infoID == 0)
            {
                IsTriggerEnable = true;
                SkillSwitchUpdate(startRole);
            }
        }

        public void InitializeMyPlayerDetail(
            int idSp, int idGen,
            string skillNameSp, string skillNameGen,
            string skillExplSp, string skillExplGen,
            global::System.Collections.Generic.List<int> chatsHito,
            global::System.Collections.Generic.List<int> chatsOni)
        {
            // Reading InputBattleUI.SkillChangeButtonPressed here builds a delegate, which throws
            // if InputBattleUI is still null.
            SkillSwitchInitialize(idSp, idGen,
                skillNameSp, skillNameGen, InputBattleUI.SkillChangeButtonPressed);
        }

        public void OnDownPlayer(int downPlayerID, int killerPlayerId, int downRemain)
        {
            // Once the remaining count reaches zero, clicks are ignored until SkillSwitchUpdate
            // sees the Chaser role again.
            if (downRemain <= 0)
            {
                IsTriggerEnable = false;
            }
        }

        public void OnChangeRole(GameConstants.Role role, int downRemain = 3)
        {
            SkillSwitchUpdate(role);
        }

        public void SakasamaRuleDisableSkill(int type, float rate, ISakasamaDataStore.RULE_STATUS status)
        {
            if (10 == type)
            {
                sakasamaSealImg.enabled = ISakasamaDataStore.RULE_STATUS.ACTIVE == status;
            }
        }

        public void SkillSwitchInitialize(
            int idSp, int idGen,
            string skillNameSp, string skillNameGen,
            UnityAction<GameConstants.Skill> onClick)
        {
            // Releasing first means repeated initialisation neither adds a second click handler
            // nor leaves older icon loads held.
            SkillSwitchFinalize();
            for (int i = 0; i < SWITCH_COUNT; i++)
            {
                TextMeshProUtility.SetTextAdjust(skillNameUnique[i], skillNameSp, skillNameSize);
                TextMeshProUtility.SetTextAdjust(skillNameCommon[i], skillNameGen, skillNameSize);
            }

            Debug.Log($"{GetType()} U:{skillNameSp}");
            Debug.Log($"{GetType()} C:{skillNameGen}");
            // The null finish callback means nothing waits for the loads. Each icon image is
            // filled when its own load completes.
            LoadSkillIcon(idSp, idGen, null);

            skillButtonSwitch.onClick.AddListener(() =>
            {
                // Example: with selectSkill Unique, a click sends Common to both the event and
                // InputBattleUI. The field only follows when SkillSwitchChange is called back.
                if (!IsTriggerEnable)
                {
                    return;
                }

                if (selectSkill == GameConstants.Skill.Unique)
                {
                    SkillChangeButtonCallback?.Invoke(GameConstants.Skill.Common);
                    InputBattleUI?.SkillChangeButtonPressed(GameConstants.Skill.Common);
                }
                else if (selectSkill == GameConstants.Skill.Common)
                {
                    SkillChangeButtonCallback?.Invoke(GameConstants.Skill.Unique);
                    InputBattleUI?.SkillChangeButtonPressed(GameConstants.Skill.Unique);
                }
            });

            // Both "not allowed" markers start hidden.
            SkillSwitchEnable(true, true);
        }
        public void SkillSwitchFinalize()
        {
            if (mainSkillIconAsset != null)
            {
                mainSkillIconAsset.Release();
                mainSkillIconAsset = null;
            }
            if (subSkillIconAsset != null)
            {
                subSkillIconAsset.Release();
                subSkillIconAsset = null;
            }

            skillButtonSwitch.onClick.RemoveAllListeners();
        }

        public void SkillSwitchUpdate(GameConstants.Role role)
        {
            // The Chaser role shows the switch, syncs its animation to selectSkill and re-enables
            // clicks. The Getter role only hides the switch, and other roles change nothing.
            if (role == GameConstants.Role.Chaser)
            {
                skillObject.SetActive(true);
                skillButtonSwitchAnim.SetTrigger(selectSkill == GameConstants.Skill.Unique ? "main" : "sub");
                IsTriggerEnable = true;
            }
            else if (role == GameConstants.Role.Getter)
            {
                skillObject.SetActive(false);
            }
        }

        public void SkillSwitchEnable(bool spEnable, bool genEnable)
        {
            for (int i = 0; i < SWITCH_COUNT; i++)
            {
                // SetActive is called only when a marker's current state differs from the
                // requested one.
                if (spEnable && skillUseNgUnique[i].activeSelf)
                {
                    skillUseNgUnique[i].SetActive(false);
                }
                else if (!spEnable && !skillUseNgUnique[i].activeSelf)
                {
                    skillUseNgUnique[i].SetActive(true);
                }

                if (genEnable && skillUseNgCommon[i].activeSelf)
                {
                    skillUseNgCommon[i].SetActive(false);
                }
                else if (!genEnable && !skillUseNgCommon[i].activeSelf)
                {
                    skillUseNgCommon[i].SetActive(true);
                }
            }
        }

        public void SkillSwitchChange(GameConstants.Skill skill)
        {
            // The value is stored before the switch, so a skill outside both cases is kept without
            // any sound or animation.
            selectSkill = skill;

            switch (skill)
            {
                case GameConstants.Skill.Unique:
                    ChangeSkillToUnique();
                    break;
                case GameConstants.Skill.Common:
                    ChangeSkillToCommon();
                    break;
                default:
                    break;
            }
        }

        void LoadSkillIcon(int idSkillSp, int idSkillGen, global::System.Action loadFinish)
        {
            // finish counts completed loads and calls loadFinish once both have arrived. For
            // example, the main load completing sets cnt to 1, and the sub load completing sets it
            // to 2, which calls loadFinish.
            int cnt = 0;
            global::System.Action finish = () =>
            {
                if (2 == ++cnt)
                    CallbackUtil.InvokeSafety(loadFinish);
            };

            // An earlier operator is released before a new one replaces the field.
            if (mainSkillIconAsset != null)
            {
                mainSkillIconAsset.Release();
                mainSkillIconAsset = null;
            }
            mainSkillIconAsset = ContentsAssetLoader.LoadSkillIcon(idSkillSp);
            mainSkillIconAsset.completed += _aop =>
            {
                for (int i = 0; i < SWITCH_COUNT; i++)
                {
                    // The handler reads the field when the load completes, not the operator
                    // captured when it was registered.
                    skillImageUnique[i].sprite = mainSkillIconAsset.resource;
                }
                finish();
            };

            if (subSkillIconAsset != null)
            {
                subSkillIconAsset.Release();
                subSkillIconAsset = null;
            }
            subSkillIconAsset = ContentsAssetLoader.LoadSkillIcon(idSkillGen);
            subSkillIconAsset.completed += _aop =>
            {
                for (int i = 0; i < SWITCH_COUNT; i++)
                {
                    skillImageCommon[i].sprite = subSkillIconAsset.resource;
                }
                finish();
            };
        }
        private void ChangeSkillToUnique()
        {
            // Both change helpers play the same cursor sound before setting the animator trigger
            // and the field.
            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
            skillButtonSwitchAnim.SetTrigger("main");
            selectSkill = GameConstants.Skill.Unique;
        }

        private void ChangeSkillToCommon()
        {
            UJKAudio.PlaySfx("SFX_SYS_CURSOR1");
            skillButtonSwitchAnim.SetTrigger("sub");
            selectSkill = GameConstants.Skill.Common;
        }
    }
}
