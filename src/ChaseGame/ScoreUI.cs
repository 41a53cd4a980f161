/*
 * Shows your team's and the enemy team's scores, each split into an integer part and one decimal
 * digit. Only the side whose displayed value changed gets the "add" animation.
 */
using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// スコア表示UIクラス
    /// </summary>
    public class ScoreUI : MonoBehaviour
    {
        [SerializeField] SpriteNumberRenderer m_yourScoreInteger;
        [SerializeField] SpriteNumberRenderer m_yourScoreDecimal;
        [SerializeField] Animator m_yourScoreAnimator;
        [SerializeField] SpriteNumberRenderer m_enemyScoreInteger;
        [SerializeField] SpriteNumberRenderer m_enemyScoreDecimal;
        [SerializeField] Animator m_enemyScoreAnimator;

        private void Awake()
        {
        }

        public void Init()
        {
        }

        /// <summary>
        /// Scores are in tenths: 57 shows as 5 and 7. A negative score such as -3 gives 0 and -3
        /// under C# truncating division.
        /// </summary>
        public void SetTeamScore(int yourScore, int enemyScore)
        {
            int newYourInteger = yourScore / 10;
            int newEnemyInteger = enemyScore / 10;
            int newYourDecimal = yourScore % 10;
            int newEnemyDecimal = enemyScore % 10;

            // Compares against the numbers currently shown, so a repeated call with the same
            // scores does nothing.
            bool yourScoreUpdate = (m_yourScoreInteger.Number != newYourInteger) || (m_yourScoreDecimal.Number != newYourDecimal);
            bool enemyScoreUpdate = (m_enemyScoreInteger.Number != newEnemyInteger) || (m_enemyScoreDecimal.Number != newEnemyDecimal);

            // スコアに変更がない場合はアニメーションを実行しない。
            if (!yourScoreUpdate && !enemyScoreUpdate)
            {
                return;
            }

            if (yourScoreUpdate)
            {
                // The trigger and the new digits are set in the same frame.
                m_yourScoreAnimator.SetTrigger("add");
                m_yourScoreInteger.Number = newYourInteger;
                m_yourScoreDecimal.Number = newYourDecimal;
            }

            if (enemyScoreUpdate)
            {
                m_enemyScoreAnimator.SetTrigger("add");
                m_enemyScoreInteger.Number = newEnemyInteger;
                m_enemyScoreDecimal.Number = newEnemyDecimal;
            }
        }
    }
}
