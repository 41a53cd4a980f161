/*
 * Shows the readiness of two skills, the unique (special) one and the common (general) one, as
 * sliders, fill colours, "OK" animations and a balloon for the active skill. Battle events call
 * the public setters, which only store enable, enough and gauge state. Each setter then calls
 * SkillGaugeUpdate, which derives every visual from that stored state. SkillGaugeUpdate also
 * drives the shared special-button lamp, and when automatic switching is on it can ask
 * InputBattleUI to change skill. Awake must run before any name is set, and Start subscribes to
 * SkillChangeSetting, which OnDestroy undoes.
 */
using TMPro;
using UnityEngine;

namespace ChaseGame
{
	public class UISkillGauge : MonoBehaviour
	{
		[SerializeField]
		TextMeshProUGUI skillTextSpecial = null;
		[SerializeField]
		TextMeshProUGUI skillTextGeneral = null;
		[SerializeField]
		UnityEngine.UI.Slider skillGaugeSpecial = null;
		[SerializeField]
		UnityEngine.UI.Slider skillGaugeGeneral = null;
		[SerializeField]
		Animator skillAnimator = null;
		[SerializeField]
		Animator skillOkSpecialAnimator = null;
		[SerializeField]
		Animator skillOkGeneralAnimator = null;
		[SerializeField]
		Color[] skillGaugeColor = null;
		[SerializeField]
		ParticleSystem skillMaxEffectSpecial = null;
		[SerializeField]
		ParticleSystem skillMaxEffectGeneral = null;
		[SerializeField]
		UnityEngine.UI.Image skillNgImageSpecial = null;
		[SerializeField]
		UnityEngine.UI.Image skillNgImageGeneral = null;
		[SerializeField]
		UnityEngine.UI.Image skillNgTextSpecial = null;
		[SerializeField]
		UnityEngine.UI.Image skillNgTextGeneral = null;
		[SerializeField]
		UnityEngine.UI.Image skillNgCoverSpecial = null;
		[SerializeField]
		UnityEngine.UI.Image skillNgCoverGeneral = null;
		[SerializeField]
		UnityEngine.UI.Image sakasamaSealImg = null;
		[SerializeField]
		UnityEngine.UI.Image skillGaugeFillImageSpecial = null;
		[SerializeField]
		UnityEngine.UI.Image skillGaugeFillImageGeneral = null;
		[SerializeField, Header("Prefab外Object参照 nullで無視")]
		Animator skillOkBalloonAnimator = null;
		/// <summary>
		/// The selected skill. Only SkillGaugeChange changes it, and it decides which OK flag the
		/// balloon follows and which idle state the NG animator plays.
		/// </summary>
		GameConstants.Skill m_ActiveSkill;
        SkillChangeSetting skillSetting;
        /// <summary>
        /// Copied from SkillChangeSetting in Start and kept in step by its event. It stays false
        /// when no such object exists in the scene.
        /// </summary>
        bool IsEnableAutoChangeSkill;
		/// <summary>
		/// Used only by the automatic switch in SkillGaugeUpdate, so it must be assigned before
		/// both skills can report OK.
		/// </summary>
		public IInputBattleUI InputBattleUI { private get; set; } = null;

        /// <summary>
        /// Subscribed to SkillChangeSetting.ChangeAutoChangeSkill in Start, so toggling the setting
        /// at runtime takes effect on the next SkillGaugeUpdate.
        /// </summary>
        private void SetAutoChangeSkill(bool isEanble)
        {
            IsEnableAutoChangeSkill = isEanble;
        }

        void Awake()
		{
			// The label widths are recorded once, before SkillGaugeSetName can run, so every later
			// name is fitted against the layout's width.
			skillTextSpecialSize = skillTextSpecial.rectTransform.sizeDelta.x;
			skillTextGeneralSize = skillTextGeneral.rectTransform.sizeDelta.x;
		}

        private void Start()
        {
            // The search runs once per component. When it returns null, automatic switching stays
            // off for this component's lifetime.
            skillSetting = GameObject.FindObjectOfType<SkillChangeSetting>();
            if(skillSetting != null)
            {
                IsEnableAutoChangeSkill = skillSetting.AutoChangeSkill;
                skillSetting.ChangeAutoChangeSkill += SetAutoChangeSkill;
            }

            SkillGaugeInitialize();
        }

        void OnDestroy()
        {
            if(skillSetting != null)
            {
                skillSetting.ChangeAutoChangeSkill -= SetAutoChangeSkill;
            }

            SkillGaugeFinalize();
        }

        public void InitializeCharacters(
			int infoID, int playerID, int charaID, string name, ShogoParam title, GameConstants.Role startRole,
			int downRemain)
		{
			// Calls with any other infoID are ignored, so only the infoID 0 call arms the balloon
			// and the NG animation.
			if (infoID == 0)
			{
				SkillGaugeOkBalloonEnable(true);
				SkillGaugeNGEnable(startRole == GameConstants.Role.Chaser);

				SkillGaugeUpdate();
			}
		}

		public void InitializeMyPlayerDetail(
			int idSp, int idGen,
			string skillNameSp, string skillNameGen,
			string skillExplSp, string skillExplGen,
            global::System.Collections.Generic.List<int> chatsHito,
            global::System.Collections.Generic.List<int> chatsOni)
		{
			// Only the two names are used here. The ids, explanations and chat lists play no part
			// in this gauge.
			SkillGaugeSetName(skillNameSp, skillNameGen);

			SkillGaugeUpdate();
		}

		public void OnChangeRoleStart(GameConstants.Role role)
		{
			// The balloon stays off during a role change and is turned back on 0.9 seconds after
			// OnChangeRoleFinished, through CoRoleChangeFinish.
			SkillGaugeOkBalloonEnable(false);
			SkillGaugeUpdate();
		}

		public void OnChangeRole(GameConstants.Role role, int downRemain)
		{
			SkillGaugeNGEnable(role == GameConstants.Role.Chaser);

			SkillGaugeUpdate();
		}

		public void OnChangeRoleFinished(GameConstants.Role role)
		{
			// The coroutine runs on this MonoBehaviour, so Unity stops it if this object is
			// disabled or destroyed before the delay ends.
			StartCoroutine(CoRoleChangeFinish());
		}

		global::System.Collections.IEnumerator CoRoleChangeFinish()
		{
			yield return new WaitForSeconds(0.9f);

			SkillGaugeOkBalloonEnable(true);
			SkillGaugeUpdate();
		}

		public void SetSkillEnable(bool spEnable, bool genEnable)
		{
			SkillGaugeEnable(spEnable, genEnable);
			SkillGaugeUpdate();
		}

		public void SetSkillEnough(bool isEnoughSp, bool isEnoughGen)
		{
			SkillGaugeEnough(isEnoughSp, isEnoughGen);
			SkillGaugeUpdate();
		}

		public void SetSkillGauge(float spGauge, float genGauge)
		{
			SkillGaugeSetGauge(spGauge, genGauge);
			SkillGaugeUpdate();
		}

		public void OnSkillChange(GameConstants.Skill skill)
		{
			SkillGaugeChange(skill);
			// isChangeUpdate true skips the automatic-switch block, so a skill change does not
			// immediately trigger another change request.
			SkillGaugeUpdate(isChangeUpdate: true);
		}

		public void DisableSkillOkBalloon(GameConstants.WINTYPE winType, GameConstants.SETTLETYPE _)
		{
			SkillGaugeOkBalloonEnable(false);
		}
		public void DisableSkillOkBalloon(GameConstants.WINTYPE winType)
		{
			SkillGaugeOkBalloonEnable(false);
		}

		public void SakasamaRuleDisableSkill(int type, float rate, ISakasamaDataStore.RULE_STATUS status)
        {
			// Only rule type 10 is handled here. An ACTIVE status shows the seal image and any
			// other status hides it.
			if (10 == type)
            {
				sakasamaSealImg.enabled = ISakasamaDataStore.RULE_STATUS.ACTIVE == status;
            }
        }

		/// <summary>
		/// Runs from Start, so the gauge starts empty, disabled and not enough, whatever state it
		/// had in the inspector.
		/// </summary>
		public void SkillGaugeInitialize()
		{
			skillEnableSpecial = false;
			skillEnableGeneral = false;
			SkillGaugeEnable(spEnable: false, genEnable: false);
			SkillGaugeSetGauge(spGauge: 0f, genGauge: 0f);
			SkillGaugeEnough(isEnoughSp: false, isEnoughGen: false);
			SkillGaugeUpdate();
		}

		public void SkillGaugeFinalize()
		{
		}

		public void SkillGaugeUpdate(bool isChangeUpdate = false)
		{
			// Index 0 colours a ready unique gauge, index 1 a ready common gauge, and index 2
			// either gauge that is not enough, so skillGaugeColor needs at least three entries.
			// For example, skillEnoughGeneral false selects index 2.
			skillGaugeFillImageSpecial.color = skillGaugeColor[(skillEnoughSpecial ? 0 : 2)];
			skillGaugeFillImageGeneral.color = skillGaugeColor[(skillEnoughGeneral ? 1 : 2)];
            // A skill counts as OK only when it is both enabled and enough. These helpers fire
            // their animator trigger only when that result changes.
            SetSpecialSkillOk(skillEnableSpecial && skillEnoughSpecial);
			SetGeneralSkillOk(skillEnableGeneral && skillEnoughGeneral);
			skillNgImageSpecial.gameObject.SetActive(value: false);
			skillNgImageGeneral.gameObject.SetActive(value: false);


			// Example: with Unique active, special OK false and general OK true, the balloon is
			// hidden until the player changes to Common.
			bool isOkBalloon = isSkillOkBalloonEnable &&
				((m_ActiveSkill == GameConstants.Skill.Unique && skillOKSpecial) ||
				(m_ActiveSkill == GameConstants.Skill.Common && skillOKGeneral));
			SetSkillOkBalloon(isOkBalloon);

			// This static is shared with the item flag, so the lamp lights when either source is
			// true.
			UISpecialButtonLED.SkillOK = isOkBalloon;

			// The switch fires only when exactly one skill is OK, the call is not from
			// OnSkillChange, and the OK pair differs from the previous update. The request always
			// goes to the OK skill. Example: the previous pair was (true, true), the new pair is
			// (false, true) and Unique is active, so Common is requested.
			if (IsEnableAutoChangeSkill)
			{
                if (!skillOKSpecial || !skillOKGeneral)
                {
                    if (skillOKSpecial || skillOKGeneral)
                    {
                        if (!isChangeUpdate)
                        {
                            if (skillPrevOKGeneral != skillOKGeneral || skillPrevOKSpecial != skillOKSpecial)
                            {
                                if (m_ActiveSkill == GameConstants.Skill.Unique && !skillOKSpecial && skillOKGeneral)
                                {
                                    InputBattleUI.SkillChangeButtonPressed(GameConstants.Skill.Common);
                                }
                                else if (m_ActiveSkill == GameConstants.Skill.Common && skillOKSpecial && !skillOKGeneral)
                                {
                                    InputBattleUI.SkillChangeButtonPressed(GameConstants.Skill.Unique);
                                }

                                skillPrevOKSpecial = skillOKSpecial;
                                skillPrevOKGeneral = skillOKGeneral;
                            }
                        }
                    }
                }

                // The previous pair is refreshed on every update while automatic switching is on.
                // While it is off the pair is not updated, so the first comparison after turning
                // it on uses older values.
                skillPrevOKSpecial = skillOKSpecial;
                skillPrevOKGeneral = skillOKGeneral;
            }
        }
		
		float skillTextSpecialSize;
		float skillTextGeneralSize;
		public void SkillGaugeSetName(string skillNameSp, string skillNameGen)
		{
			TextMeshProUtility.SetTextAdjust(skillTextSpecial, skillNameSp, skillTextSpecialSize);
			TextMeshProUtility.SetTextAdjust(skillTextGeneral, skillNameGen, skillTextGeneralSize);
		}

		bool skillPrevOKSpecial, skillPrevOKGeneral;
		bool skillEnableSpecial, skillEnableGeneral;
		bool skillEnoughSpecial, skillEnoughGeneral;
		/// <summary>
		/// These mirror what each animator was last told, so an in or out trigger fires once for
		/// each real transition.
		/// </summary>
		bool skillOKSpecial, skillOKGeneral, skillOKCurrent;
		bool isSkillOkBalloonEnable;

		public void SkillGaugeEnable(bool spEnable, bool genEnable)
		{
			skillEnableSpecial = spEnable;
			skillEnableGeneral = genEnable;
		}
		public void SkillGaugeEnough(bool isEnoughSp, bool isEnoughGen)
		{
			skillEnoughSpecial = isEnoughSp;
			skillEnoughGeneral = isEnoughGen;
		}

		public void SkillGaugeSetGauge(float spGauge, float genGauge)
		{
			// Gauges arrive on a 0 to 100 scale and the sliders use 0 to 1. For example, 45
			// becomes 0.45.
			skillGaugeSpecial.value = spGauge / 100.0f;
			skillGaugeGeneral.value = genGauge / 100.0f;

			// The max effect starts only at exactly 100 and stops below 100. A value above 100
			// neither starts nor stops it.
			if (spGauge == 100f && !skillMaxEffectSpecial.isPlaying)
			{
				skillMaxEffectSpecial.Play();
			}
			if (genGauge == 100f && !skillMaxEffectGeneral.isPlaying)
			{
				skillMaxEffectGeneral.Play();
			}
			if (spGauge<100f && skillMaxEffectSpecial.isPlaying)
			{
				skillMaxEffectSpecial.Stop();
			}
			if (genGauge<100f && skillMaxEffectGeneral.isPlaying)
			{
				skillMaxEffectGeneral.Stop();
			}
		}

		public void SkillGaugeNGEnable(bool isNG)
		{
			if (isNG)
			{
				skillAnimator.enabled = true;
				// Layer 0 jumps straight to the idle state that matches the active skill, without
				// waiting for a transition.
				skillAnimator.Play(m_ActiveSkill == GameConstants.Skill.Unique ? "skill1_idle" : "skill2_idle", 0);
			}
			else
			{
				skillAnimator.enabled = false;
				// With the animator off, the cover alphas are set to 178/256, about 0.70, and
				// their colour channels are kept.
				skillNgCoverSpecial.color = new Color(skillNgCoverSpecial.color.r,
					skillNgCoverSpecial.color.g, skillNgCoverSpecial.color.b, 178 / 256f);
				skillNgCoverGeneral.color = new Color(skillNgCoverSpecial.color.r,
					skillNgCoverSpecial.color.g, skillNgCoverSpecial.color.b, 178 / 256f);
			}
		}

		public void SkillGaugeOkBalloonEnable(bool isEnable)
		{
			isSkillOkBalloonEnable = isEnable;
		}

		public void SkillGaugeChange(GameConstants.Skill skill)
		{
			// The early return keeps the change animation from replaying when the same skill is
			// reported again.
			if (m_ActiveSkill == skill)
				return;
			// Unique fires "change2". Common, and any other value, fires "change1".
			skillAnimator.SetTrigger(skill == GameConstants.Skill.Unique ? "change2" : "change1");
			m_ActiveSkill = skill;
		}
		
		private void SetSpecialSkillOk(bool ok)
		{
			if (ok && !skillOKSpecial)
			{
				skillOKSpecial = true;
				skillOkSpecialAnimator.SetTrigger("in");
			}
			else if (!ok && skillOKSpecial)
			{
				skillOKSpecial = false;
				skillOkSpecialAnimator.SetTrigger("out");
			}
		}
		private void SetGeneralSkillOk(bool ok)
		{
			if (ok && !skillOKGeneral)
			{
				skillOKGeneral = true;
				skillOkGeneralAnimator.SetTrigger("in");
			}
			else if (!ok && skillOKGeneral)
			{
				skillOKGeneral = false;
				skillOkGeneralAnimator.SetTrigger("out");
			}
		}
		private void SetSkillOkBalloon(bool enable)
		{
			// When no balloon animator is assigned, skillOKCurrent is never updated either.
			if (skillOkBalloonAnimator == null) return;

			if (enable && !skillOKCurrent)
			{
				skillOKCurrent = true;
				skillOkBalloonAnimator.SetTrigger("in");
			}
			else if (!enable && skillOKCurrent)
			{
				skillOKCurrent = false;
				skillOkBalloonAnimator.SetTrigger("out");
			}
		}
	}
}
