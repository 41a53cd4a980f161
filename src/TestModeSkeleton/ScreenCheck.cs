/*
 * Gives a full-screen single-colour check: Start hides the background through Set(true), waits for
 * the exit input, restores it with Set(false) and leaves.
 */
using System.Collections;
using UnityEngine;

namespace TestModeSkeleton
{
    /// <summary>
    /// テスト画面 - スクリーンチェック
    /// </summary>
    public class ScreenCheck : TestModeBase
    {
        #region TestModeBaseの実装
        protected override string TitleName { get { return "<l>SCREEN CHECK</l>"; } }
        #endregion

        #region MonoBehaviour
        IEnumerator Start()
        {
            help.Set(TestModeHelp.HelpType.Exit);

            // 背景を非表示にして、TEST+参照ボタンで終了させることで、全面単色のスクリーンチェックを行う
            Set(true);

            yield return new WaitUntil(() => SingletonBehaviour<TestModeInput>.Instance.IsMenuExit());
            Set(false);
            Exit();
        }
        #endregion

        #region ローカルヘルパー
        /// <summary>
        /// 背景非表示セット
        /// </summary>
        /// <param name="isStart">開始時か</param>
        private void Set(bool isStart)
        {
            // All three toggles take the same flag, so Set(false) undoes exactly what Set(true)
            // did.
            EnableTitleBackGround(isStart);
            EnableHelpBackGround(isStart, isStart);
            EnableBackGround(!isStart);
        }
        #endregion
    }
}
