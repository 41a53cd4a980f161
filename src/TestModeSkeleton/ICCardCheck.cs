/*
 * Shows whether an IC card is present until the exit input is read. Start enables the card reader
 * and runs CoCheck, which polls GetCardInfo every frame and prints OK with the card type number,
 * or ---. On exit CoCheck shows the aborted object and waits, after which Start disables the
 * reader and calls Exit.
 */
using static CYNEBEX.AvsTypes;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TestModeSkeleton
{
    public class ICCardCheck : TestModeBase
    {
        /// <summary>
        /// 必要な生成オブジェクト
        /// </summary>
        [SerializeField, Tooltip("状態テキスト")] Text statusText;

        [SerializeField] GameObject objAborted;

        /// <summary>
        /// メニュー内に表示されるタイトル名
        /// </summary>
        protected override string TitleName => "<l>IC CARD CHECK</l>";

        /// <summary>
        /// コルーチンの開始
        /// </summary>
        IEnumerator Start()
        {
            objAborted.SetActive(false);
            SingletonBehaviour<TestModeInput>.Instance.SetCardReader(true);
            help.Set(TestModeHelp.HelpType.Exit, false);

            yield return CoCheck();

            SingletonBehaviour<TestModeInput>.Instance.SetCardReader(false);
            Exit();
        }

        /// <summary>
        /// ICカード検査
        /// </summary>
        IEnumerator CoCheck()
        {
            while (true)
            {
                (bool isCardReady, CardType type, string _) cardInfo = SingletonBehaviour<TestModeInput>.Instance.GetCardInfo();
                // The card type is shown as its integer value inside OK[...]; the third tuple item
                // is discarded.
                statusText.text = cardInfo.isCardReady ? $"<color=lime>OK[{(int)cardInfo.type}]</color>" : "---";

                if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExit())
                {
                    objAborted.SetActive(true);

                    float timestamp = Time.time;
                    // The wait below starts one frame after the exit was read.
                    yield return null;

                    // The wait ends after 2 seconds, or at once if exit is read again, whichever
                    // comes first.
                    yield return new WaitWhile(() =>
                    {
                        if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExit() == true)
                        {
                            return false;
                        }

                        if (Time.time - timestamp < 2.0f)
                        {
                            return true;
                        }

                        return false;
                    });

                    break;
                }

                yield return null;
            }
        }
    }
}
