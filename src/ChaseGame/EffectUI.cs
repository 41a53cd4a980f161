/*
 * Plays full-screen cut-in animations by setting named triggers on assigned Animators: ready and
 * go, win, lose or draw at game end, fever-OK for either side, replay, and the stage name. The
 * stage name sprite is loaded asynchronously and cached by stage id. The name animation starts
 * only after that sprite is in place. In Sakasama mode the name panel is also filled from tower
 * master data with the floor, a crown row for difficulty and the opened rules.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace ChaseGame
{
    /// <summary>
    ///     エフェクトUIクラス
    /// </summary>
    public class EffectUI : MonoBehaviour
    {
        //カウント
        [SerializeField] private Animator readyAnimator;
        [SerializeField] private Animator winAnimator;
        [SerializeField] private Animator loseAnimator;    
        [SerializeField] private Animator drawAnimator;    
        [SerializeField] private Animator feverOKAnimator;    
        [SerializeField] private Animator feverOKEnemyAnimator;    
        [SerializeField] private Animator stageNameAnimator;   
        [SerializeField] private Animator replayAnimator;

        [SerializeField] private TextMeshProUGUI towerNameText;        //  タワーの名前
        [SerializeField] private TextMeshProUGUI floorText;            //  階数
        [SerializeField] private Image[] floorLevelImage;              //  Ｂ〇Ｆの下に表示させる階層の数
        [SerializeField] private Image[] ruleInfoNumberImage;          //  ルールナンバー用の数字
        [SerializeField] private TextMeshProUGUI[] ruleInfoText;       //  説明用の文章

        /// <summary>
        ///     レディーのエフェクト
        /// </summary>
        public void PlayReadyEffect()
        {
            readyAnimator?.SetTrigger("in");
        }

        /// <summary>
        ///     ゴーのエフェクト
        /// </summary>
        public void PlayGoEffect()
        {
            readyAnimator?.SetTrigger("go");
        }

        /// <summary>
        ///     ゲーム終了時のエフェクトを再生する。
        /// </summary>
        /// <param name="winType">勝ち負け引き分け</param>
        /// <param name="settleType">時間切れか全滅か</param>
        public void PlayGameEndEffect(GameConstants.WINTYPE winType, GameConstants.SETTLETYPE settleType)
        {
            // Any value other than WIN, LOSE or DRAW plays nothing.
            switch (winType)
            {
                case GameConstants.WINTYPE.WIN:
                    winAnimator?.SetTrigger("in");
                    break;

                case GameConstants.WINTYPE.LOSE:
                    loseAnimator?.SetTrigger("in");
                    break;

                case GameConstants.WINTYPE.DRAW:
                    drawAnimator?.SetTrigger("in");
                    break;
            }
        }

        /// <summary>
        /// Set once the own-team fever-OK animation has played through the role-based overload, so
        /// that overload plays it at most once per instance.
        /// </summary>
        private bool IsOkAnimStarted = false;
        public void PlayFeverOKAnim()
        {
            feverOKAnimator?.SetTrigger("in");
        }
        
        private bool IsOkEnemyAnimStarted = false;
        public void PlayFeverOKEnemyAnim()
        {
            feverOKEnemyAnimator?.SetTrigger("in");
        }

        public void PlayFeverOKAnim(GameConstants.Role myTeamRole)
        {
            // Chaser plays the enemy variant and Getter the own variant, each only once. Any other
            // role, or a repeat call, does nothing.
            if(myTeamRole == GameConstants.Role.Chaser && IsOkEnemyAnimStarted == false )
            {
                PlayFeverOKEnemyAnim();
                IsOkEnemyAnimStarted = true;
            }
            else if(myTeamRole == GameConstants.Role.Getter && IsOkAnimStarted == false)
            {
                PlayFeverOKAnim();
                IsOkAnimStarted = true;
            }
        }

        private string m_StageId = "";
        private ContentsAssetLoadOperator<Sprite> m_StageNameAsset;
        
        public void LoadStageName(string stageID, Action finished)
        {
            // The asset is loaded only when the id differs from the last one. For a repeated id
            // nothing is loaded and finished is invoked at once.
            if (m_StageId.CompareTo(stageID) != 0)
            {
                // Example: stageID "12" gives the path Textures/StageName/ui_stage_name_12.png.
                string path = @"Textures/StageName/" + "ui_stage_name_" + stageID + ".png";

                if (m_StageNameAsset != null)
                {
                    // The previous sprite asset is released before its operator is replaced, so at
                    // most one stage name asset is held at a time.
                    m_StageNameAsset.Release();
                }

                m_StageNameAsset = ContentsAssetLoader.LoadUIAsset<Sprite>("GameUI", path);
                m_StageNameAsset.completed += _obj =>
                {
                    // The sprite goes to the Image on the child named name under the stage name
                    // Animator; finished runs only after it is set.
                    stageNameAnimator.transform.Find("name").GetComponent<Image>().sprite = _obj.result2;
                    CallbackUtil.InvokeSafety(finished);
                };

                // The id is recorded before the load completes. A repeat call with the same id
                // during loading therefore invokes finished at once, before the sprite is set.
                m_StageId = stageID;
            }
            else
            {
                CallbackUtil.InvokeSafety(finished);
            }
        }

        public void PlayStageNameAnim(string stageID)
        {
            LoadStageName(stageID, () =>
            {
                // The mode is read when the load finishes, not when PlayStageNameAnim is called.
                if (UserData.XrpcDataManager.Instance.UserCustomize.SelectMode == GameConstants.Mode.Sakasama)
                {
                    int floorId = UserData.XrpcDataManager.Instance.UserCustomize.SelectFloorID;
                    SetSakasamaStageName(floorId);
                    stageNameAnimator.SetTrigger("sakasama_in");
                }
                else
                {
                    stageNameAnimator.SetTrigger("in");
                }
            });
        }


        private void SetSakasamaStageName(int floorID)
        {
            SakasamaTowerParam param = MasterDataManager.GetInstance().SakasamaTowerData.GetSakasamaTowerData(floorID);
            if(param != null)
            {
                towerNameText.text = param.towerName;
                // Example: floorNumber 5 becomes "B5", converted to full-width characters.
                floorText.text = TextMeshProUtility.ConvertFullWidthChar("B" + param.floorNumber.ToString());

                //  王冠を難易度レベルにあわせて表示
                for (int i = 0; i < floorLevelImage.Length; i++)
                {
                    // Example: difficultyLevel 3 enables crowns 0 to 2 and hides the rest.
                    floorLevelImage[i].enabled = i < param.difficultyLevel;
                }

                int i_index = 0;
                // Only opened rules among the first seven are listed, packed into consecutive UI
                // slots; with rules 0 and 2 opened, UI slots 0 and 1 show them. For a rule of type
                // NONE the number image is hidden but its text is still set.
                for (int i = 0; i < 7; i++)
                {
                    if (i < param.ruleType.Length)
                    {
                        if (param.isOpenRule[i])
                        {
                            ruleInfoNumberImage[i_index].enabled = param.ruleType[i] != (int)SakasamaTowerParam.TYPE.NONE;
                            TextMeshProUtility.SetTextAdjustSize(ruleInfoText[i_index], param.ruleInfo[i]);

                            i_index++;
                        }
                    }
                }

                // Slots past the last opened rule are hidden and emptied, up to the shorter of the
                // two arrays.
                for (int i = i_index; i < ruleInfoNumberImage.Length && i < ruleInfoText.Length; i++)
                {
                    ruleInfoNumberImage[i].enabled = false;
                    ruleInfoText[i].text = "";
                }
            }
        }

        public void PlayGoalAnim(GameConstants.WINTYPE wt)
        {
            // A draw plays no replay animation.
            if(wt != GameConstants.WINTYPE.DRAW) {

                replayAnimator.SetTrigger("in");
            }
        }

        void OnDestroy()
        {
            // Releases the cached stage name asset when the object is destroyed.
            if (m_StageNameAsset != null)
            {
                m_StageNameAsset.Release();
                m_StageNameAsset = null;
            }
        }

    }
}
