/*
 * Shows the local player's held item. A panel animator plays in and out, and a separate use
 * animator shows the item icon when an item is held. On game start and after a role change, the
 * panel is shown only if the local role is Getter. ItemSetIcon loads an icon by ID, where 0 means
 * no item, and each change releases the previous loader. UISpecialButtonLED.ItemOK is set true
 * only while the panel is visible and an icon is shown, and false when either goes away.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame
{
    public class UIItem : MonoBehaviour
    {
        [SerializeField] private Image iconImage;
        [SerializeField] private Animator animator;
        [SerializeField] private Animator useAnimator;

        private ContentsAssetLoadOperator<Sprite> itemIconAsset;
        /// <summary>
        /// Role of the player in slot 0, taken at setup and updated on each finished role change.
        /// </summary>
        private GameConstants.Role myTeamRole = GameConstants.Role.Chaser;
        private bool itemStatusVisible;

        private void Start()
        {
            ItemInitialize();
        }

        private void OnDestroy()
        {
            ItemFinalize();
        }

        public void InitializeCharacters(int infoID, int playerID, int charaID, string name, ShogoParam title, GameConstants.Role startRole, int downRemain)
        {
            if (infoID == 0)
            {
                myTeamRole = startRole;
            }
        }

        public void OnChangeRoleStart(GameConstants.Role role)
        {
            ItemUpdate(false);
        }

        public void OnChangeRoleFinished(GameConstants.Role role)
        {
            myTeamRole = role;

            StartCoroutine(CoChangeRoleFinished());
        }

        private IEnumerator CoChangeRoleFinished()
        {
            // Waits 0.32 seconds after a role change before showing the panel that
            // OnChangeRoleStart hid.
            yield return new WaitForSeconds(0.32f);
            ItemUpdate(myTeamRole == GameConstants.Role.Getter);
        }

        public void OnGameStartReady()
        {
            ItemUpdate(myTeamRole == GameConstants.Role.Getter);
        }

        public void OnGoalCutScene(GameConstants.WINTYPE type)
        {
            ItemUpdate(false);
        }

        public void OnGameEnd(GameConstants.WINTYPE wt, GameConstants.SETTLETYPE a)
        {
            if (wt == GameConstants.WINTYPE.DRAW)
                ItemUpdate(false);
        }

        public void ItemInitialize()
        {
            LoadIcon(0);
            Visible(false);
        }

        public void ItemFinalize()
        {
            Fin();
        }

        public void ItemUpdate(bool isVisible)
        {
            Visible(isVisible);
        }

        public void ItemSetIcon(int itemId)
        {
            LoadIcon(itemId);
        }

        private void Visible(bool isVisible)
        {
            // Acts only on a change of state, so repeated calls do not re-fire the triggers.
            if (isVisible && !itemStatusVisible)
            {
                animator.SetTrigger("in");
                var isShowIcon = iconImage.gameObject.activeSelf;
                if (isShowIcon)
                {
                    // Resets the opposite trigger before setting this one, so a pending trigger
                    // cannot play after it.
                    useAnimator.ResetTrigger("out");
                    useAnimator.SetTrigger("in");
                }

                itemStatusVisible = true;
                UISpecialButtonLED.ItemOK = isShowIcon;
            }
            else if (!isVisible && itemStatusVisible)
            {
                animator.SetTrigger("out");
                useAnimator.ResetTrigger("in");
                useAnimator.SetTrigger("out");

                itemStatusVisible = false;
                UISpecialButtonLED.ItemOK = false;
            }
        }

        private void LoadIcon(int id)
        {
            if (itemIconAsset != null)
            {
                // Clears the sprite before the release so the Image does not keep a released
                // sprite.
                iconImage.sprite = null;
                itemIconAsset.Release();
                itemIconAsset = null;
            }

            // ID 0 means no item: the icon hides and the use animation goes out.
            if (id == 0)
            {
                iconImage.gameObject.SetActive(false);
                useAnimator.ResetTrigger("in");
                useAnimator.SetTrigger("out");
                UISpecialButtonLED.ItemOK = false;
            }
            else
            {
                itemIconAsset = ContentsAssetLoader.LoadBattleItemIcon(id);
                itemIconAsset.completed += (_app) =>
                {
                    iconImage.sprite = itemIconAsset.resource;
                    iconImage.gameObject.SetActive(true);

                    // If the load finishes while the panel is hidden, only the sprite is set.
                    // Visible then plays the use animation when the panel comes in.
                    if (itemStatusVisible)
                    {
                        useAnimator.ResetTrigger("out");
                        useAnimator.SetTrigger("in");
                        UISpecialButtonLED.ItemOK = true;
                    }
                };
            }
        }

        private void Fin()
        {
            iconImage.sprite = null;

            if (itemIconAsset != null)
            {
                itemIconAsset.Release();
                itemIconAsset = null;
            }

        }
    }
}
