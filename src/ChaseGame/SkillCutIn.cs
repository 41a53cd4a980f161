/*
 * Plays skill cut-ins in twelve fixed slots, six for the player's own side and six for the enemy
 * side. Init must run first to find the slot children by name; until then PlaySkillCutIn does
 * nothing. Each call picks the first idle slot of the requested side, looks up any stand-image
 * override stored by SetChangeCharaImage for that player and role, and starts that slot's
 * PlayAnimation coroutine on this object. A request is dropped when all six slots of its side are
 * busy.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace ChaseGame
{
    /// <summary>
    /// スキルカットインクラス
    /// </summary>
    public class SkillCutIn : MonoBehaviour
    {
        [SerializeField] bool isInitialized = false;
        /// <summary>
        /// After Init, indexes 0 to 5 are cutIn_your_1 to 6 and 6 to 11 are cutIn_enemy_1 to 6;
        /// PlaySkillCutIn relies on this order.
        /// </summary>
        [SerializeField] List<SkillCutInParts> skillCutIns;

        /// <summary>
        /// キャラクターの立ち絵効果（キャラID, 役割）
        /// </summary>
        private Dictionary<(int, GameConstants.Role), string> CharaImageEffect = new Dictionary<(int, GameConstants.Role), string>();

        public void Init()
        {
            // All twelve named children must exist and carry SkillCutInParts for the list to
            // build.
            skillCutIns = new List<SkillCutInParts>() { transform.Find("cutIn_your_1").GetComponent<SkillCutInParts>()
                                                      , transform.Find("cutIn_your_2").GetComponent<SkillCutInParts>()
                                                      , transform.Find("cutIn_your_3").GetComponent<SkillCutInParts>()
                                                      , transform.Find("cutIn_your_4").GetComponent<SkillCutInParts>()
                                                      , transform.Find("cutIn_your_5").GetComponent<SkillCutInParts>()
                                                      , transform.Find("cutIn_your_6").GetComponent<SkillCutInParts>()
                                                      , transform.Find("cutIn_enemy_1").GetComponent<SkillCutInParts>()
                                                      , transform.Find("cutIn_enemy_2").GetComponent<SkillCutInParts>()
                                                      , transform.Find("cutIn_enemy_3").GetComponent<SkillCutInParts>()
                                                      , transform.Find("cutIn_enemy_4").GetComponent<SkillCutInParts>()
                                                      , transform.Find("cutIn_enemy_5").GetComponent<SkillCutInParts>()
                                                      , transform.Find("cutIn_enemy_6").GetComponent<SkillCutInParts>()
                                                      };

            isInitialized = true;
        }

        /// <summary>
        /// 役割交代情報をセットする
        /// </summary>
        public void SetChangeCharaImage(int playerId, GameConstants.Role role, SpecialEffect effect, string param)
        {
            // Only IMAGE_CHANGE_STAND is stored; Dictionary.Add throws if the same player and role
            // are added twice.
            if (effect == SpecialEffect.IMAGE_CHANGE_STAND)
            {
                this.CharaImageEffect.Add((playerId, role), param);
            }
        }

        /// <summary>
        /// スキルカットインを再生する
        /// </summary>
        public void PlaySkillCutIn(int playerID, string playerName, int charaID, bool isGetter, bool isEnemy, int skillID)
        {
            // Calls made before Init are ignored.
            if (isInitialized == false)
            {
                return;
            }
            int index;
            // Slots are tried in order: with slots 0 and 1 busy, the next own-side cut-in goes to
            // slot 2.
            if (isEnemy == false)
            {
                if (skillCutIns[0].IsPlaying() == false)
                {
                    index = 0;
                }
                else if (skillCutIns[1].IsPlaying() == false)
                {
                    index = 1;
                }
                else if (skillCutIns[2].IsPlaying() == false)
                {
                    index = 2;
                }
                else if (skillCutIns[3].IsPlaying() == false)
                {
                    index = 3;
                }
                else if (skillCutIns[4].IsPlaying() == false)
                {
                    index = 4;
                }
                else if (skillCutIns[5].IsPlaying() == false)
                {
                    index = 5;
                }
                else
                {
                    // 自分側の状態が全部使用中ならカットインは再生しない。
                    return;
                }
            }
            else
            {
                // Enemy cut-ins use slots 6 to 11 with the same first-idle rule.
                if (skillCutIns[6].IsPlaying() == false)
                {
                    index = 6;
                }
                else if (skillCutIns[7].IsPlaying() == false)
                {
                    index = 7;
                }
                else if (skillCutIns[8].IsPlaying() == false)
                {
                    index = 8;
                }
                else if (skillCutIns[9].IsPlaying() == false)
                {
                    index = 9;
                }
                else if (skillCutIns[10].IsPlaying() == false)
                {
                    index = 10;
                }
                else if (skillCutIns[11].IsPlaying() == false)
                {
                    index = 11;
                }
                else
                {
                    return;
                }
            }
            // キャラクターの立ち絵効果の設定を確認する
            string param = CharaImageEffect.ContainsKey((playerID, isGetter ? GameConstants.Role.Getter : GameConstants.Role.Chaser)) ? CharaImageEffect[(playerID, isGetter ? GameConstants.Role.Getter : GameConstants.Role.Chaser)] : "";
            // The coroutine runs on this object rather than on the slot. Without a stored override
            // for the player and role, an empty effect string is passed.
            StartCoroutine(skillCutIns[index].PlayAnimation(playerID, playerName, charaID, isGetter, skillID, param));
        }
    }
}
