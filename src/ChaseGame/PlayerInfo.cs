/*
 * Shows one player's panel: name, color-formatted title, role icon, up to four buff icons and
 * speech bubbles. Init fills the text at once and starts a coroutine that waits until
 * CharaSpriteDataManager reports its loading complete. That coroutine then caches the character's
 * icon for each of the two roles, shows the starting one and invokes the callback. ChangeRole
 * later swaps between the cached icons, showing the other role's icon on panels for players
 * outside your team.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    public class PlayerInfo : MonoBehaviour
    {
        [SerializeField]
        protected TMPro.TextMeshProUGUI nameText;
        [SerializeField]
        protected TMPro.TextMeshProUGUI shogoText;
        [SerializeField]
        protected Image iconImage;
        [SerializeField]
        protected Image baseImage;
        [SerializeField]
        protected Image iconBaseImage;
        [SerializeField]
        protected Image[] buffIcon;
        [SerializeField]
        protected UIChatBalloon uiChat;
        [SerializeField]
        protected TMPro.TextMeshProUGUI checkPointCountText;
        [SerializeField]
        protected TMPro.TextMeshProUGUI checkPointAddText;
        [SerializeField]
        protected Animator checkPointAddAnimator;
        [SerializeField]
        protected Animator fukidashiAnimator;
        [SerializeField]
        protected Image fukidashiImage;
        [SerializeField]
        protected Sprite skillFukidashiSprite;
        [SerializeField]
        protected Sprite checkFukidashiSprite;
        /// <summary>
        /// Set by Init and passed on to the chat balloon.
        /// </summary>
        public int PlayerID = -1;
        protected bool isYourTeam;

        /// <summary>
        /// Two-entry arrays indexed by the integer value of GameConstants.Role, recreated on each
        /// Init.
        /// </summary>
        private Sprite[] icons;
        private Sprite[] baseImageSprite;
        private Sprite[] baseIconImageSprite;

        private float _shogoTextSize;

        void Awake()
        {
            // The title's initial width is kept as the fit width for every later title, so it is
            // measured before Init changes the text.
            if (shogoText != null) _shogoTextSize = shogoText.rectTransform.sizeDelta.x;
        }

        public virtual void Init(int playerID, string playerName, ShogoParam playerTitle, int charaID, bool isYourTeam,
            GameConstants.Role startRole, global::System.Action callback = null)
        {
            PlayerID = playerID;
            this.isYourTeam = isYourTeam;
            // Getter and Chaser are used as indexes into these arrays, so their integer values
            // must be 0 and 1.
            icons = new Sprite[2];
            baseImageSprite = new Sprite[2];
            baseIconImageSprite = new Sprite[2];

            uiChat?.SetPlayerID(PlayerID);

            if (nameText != null)
                nameText.text = playerName;
            if (shogoText != null)
            {
                // The title text is shrunk to fit within the width measured in Awake.
                shogoText.SetTextAdjust(playerTitle.GetColorString(ShogoVisualType.COLOR2), _shogoTextSize);
            }


            foreach (var image in buffIcon)
            {
                image?.gameObject.SetActive(false);
            }

            // The icon and the callback wait for this coroutine, so the icon keeps its old sprite
            // until the character sprites are ready.
            StartCoroutine(Initialize(charaID, startRole, callback));
        }

        private IEnumerator Initialize(int charaID, GameConstants.Role startRole, global::System.Action callback)
        {
            var charadisp = System.CharaSpriteDataManager.Instance;
            yield return new WaitUntil(() => charadisp.IsLoadComplete);
            icons[(int)GameConstants.Role.Getter] =
                charadisp.GetCharacterIconSprite(charaID, System.CharaDispState.Hito);
            icons[(int)GameConstants.Role.Chaser] =
                charadisp.GetCharacterIconSprite(charaID, System.CharaDispState.Oni);
            iconImage.sprite = icons[(int)startRole];
            CallbackUtil.InvokeSafety(callback);
        }

        private void OnDestroy()
        {

        }

        public virtual void ChangeRole(GameConstants.Role role)
        {
            // Your own team uses the role as the index, other teams the other slot, because 1 -
            // index swaps 0 and 1. A call before Initialize has finished finds no sprite yet.
            int index = isYourTeam ? (int)role : 1 - (int)role;
            iconImage.sprite = icons[index];
        }

        public void PlaySkillFukidashi()
        {
            fukidashiImage.sprite = skillFukidashiSprite;
            fukidashiAnimator.SetTrigger("in");
            Debug.Log("PlaySkillFukidashi");
        }

        public void PlayCheckFukidashi()
        {
            fukidashiImage.sprite = checkFukidashiSprite;
            fukidashiAnimator.SetTrigger("in");
        }

        public void SetBuffIcon(List<Sprite> sprites)
        {
            // At most four slots are used. Example: with two sprites and five icons, slots 0 and 1
            // show, 2 and 3 hide, and slot 4 is left as it is. Sprites beyond the slot limit are
            // ignored.
            for (int i = 0; i < Mathf.Min(buffIcon.Length, 4); ++i)
            {
                if (i < sprites.Count)
                {
                    buffIcon[i].sprite = sprites[i];
                    buffIcon[i].gameObject.SetActive(true);
                }
                else
                {
                    buffIcon[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
