/*
 * Plays one cut-in slot. PlayAnimation sets the player and skill names, loads the character's
 * human or oni image through a cache added to this object on first use, waits for the load, and
 * then fires the "in" trigger. IsPlaying reports whether the animator's current state has not yet
 * run past its length.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace ChaseGame
{
    /// <summary>
    /// スキルカットイン部品クラス
    /// </summary>
    public class SkillCutInParts : MonoBehaviour
    {
        [SerializeField] Animator anim;
        [SerializeField] CharacterImage cutinCharacter;
        [SerializeField] TextMeshProUGUI playerName;
        [SerializeField] TextMeshProUGUI skillName;

        /// <summary>
        /// Width of the skill name box, taken in Awake and used to fit long skill names.
        /// </summary>
        private float skillNameSize;


        CharacterImageChaceAccessor cache;

        // ----------------------------------------
        // public

        private void Awake()
        {
            // Read before any text is set, so it keeps the width laid out in the scene.
            skillNameSize = skillName.rectTransform.sizeDelta.x;
        }

        public IEnumerator PlayAnimation(int playerID, string playerName, int charaID, bool isGetter, int skillID, string effect)
        {
            // プレイヤー名の設定
            this.playerName.text = playerName;
            skillName.SetTextAdjust(MasterDataManager.GetInstance().SkillData.GetSkillData(skillID).name, skillNameSize);

            // キャラクター立ち絵差し替え
            if (cache == null)
            {
                cache = CharacterImageChaceAccessor.AddComponet(gameObject);
            }
            var callback = new CallbackReceiver<CharacterImageDataset>();
            Debug.Log($"{this.GetType()} chache:[{cache}] cID:{charaID} isGetter:{isGetter}");
            // isGetter selects HitoNormal, otherwise OniNormal; effect is passed through as the
            // stand-image override.
            cache.Cache.Load(charaID, isGetter ? ContentsAssetLoader.CharaSpriteVariation.HitoNormal : ContentsAssetLoader.CharaSpriteVariation.OniNormal, effect, (dataset) => {
                callback.Callback(dataset);
            });
            yield return callback;
            cutinCharacter.SetDataset(callback.result);
            // Fires only after the new image is set, so the slot does not appear with the previous
            // image.
            anim.SetTrigger("in");
        }

        public bool IsPlaying()
        {
            // Once the current state has played past its length (normalizedTime above 1), the slot
            // counts as free.
            return anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f;
        }
    }
}
