/*
 * Runs a live input test screen. Start turns the coin blocker on, launches four endless polling
 * coroutines that each refresh their own Text fields every frame, and waits for the input-check
 * exit input. It then turns the blocker off and exits. The coroutines share no state; they cover
 * the test and service buttons, the coin, the tenkey, and the UJKIO buttons and stick. Nothing
 * here stops them, so they keep running until the component's coroutines stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TestModeSkeleton
{
    //====================================
    //入力チェック
    //====================================
    public class InputCheck : TestModeBase
    {
        [Tooltip("テストボタン入力結果")][SerializeField] Text testText;
        [Tooltip("サービスボタン入力結果")][SerializeField] Text serviceText;
        [Tooltip("コイン入力結果")][SerializeField] Text coinText;
        [Tooltip("テンキー入力テキスト")][SerializeField] List<Text> tenkeyTexts;
        [Tooltip("DASHテキスト")][SerializeField] Text dashTexts;
        [Tooltip("SKILLテキスト")][SerializeField] Text skillTexts;
        [Tooltip("ATTACKテキスト")][SerializeField] Text attackTexts;
        [Tooltip("JUMPテキスト")] [SerializeField] Text jumpTexts;
        [Tooltip("SLIDINGテキスト")] [SerializeField] Text slidingTexts;
        [Tooltip("HEAD PHONEテキスト")][SerializeField] Text headPhoneTexts;
        [Tooltip("アナログスティックチェッカー")][SerializeField] AnalogStickChecker checker;

        protected override string TitleName => "<l>INPUT CHECK</l>";

        private IEnumerator Start()
        {
            help.Set(TestModeHelp.HelpType.InputCheck);
            TestModeInput.Instance.SetCoinBlocker(true);

            StartCoroutine(CoCheckNormal());
            StartCoroutine(CoCheckCoin());
            StartCoroutine(CoCheckTenkey());
            StartCoroutine(CoCheckUJK());

            yield return new WaitUntil(() => TestModeInput.Instance.IsInputCheckExit());

            TestModeInput.Instance.SetCoinBlocker(false);
            Exit();
        }
        private IEnumerator CoCheckNormal()
        {
            // 入力の監視
            Dictionary<TestModeInput.Key, Text> inputs = new Dictionary<TestModeInput.Key, Text>()
            {
                {TestModeInput.Key.Test, testText},
                {TestModeInput.Key.Service, serviceText},
            };
            // Press state is read every frame, so the text follows the button while it is held,
            // unlike the trigger-based coin and tenkey checks.
            while (true)
            {
                var keys = inputs.Keys.ToList();
                void CheckNormal(TestModeInput.Key k)
                {
                    Text t = inputs[k];
                    t.text = TestModeInput.Instance.IsPress(k) ? On : Off;
                }
                keys.ForEach(CheckNormal);
                yield return null;
            }
        }
        private IEnumerator CoCheckCoin()
        {
            // コイン入力
            while (true)
            {
                // The text is reset to Off each frame; a coin trigger shows On for one second, and
                // further triggers are not polled during that second.
                coinText.text = Off;
                if (TestModeInput.Instance.IsTrigger(TestModeInput.Key.Coin))
                {
                    coinText.text = On;
                    yield return new WaitForSeconds(1);
                }
                yield return null;
            }
        }
        private IEnumerator CoCheckTenkey()
        {
            // テンキー入力
            Queue<char> tenkeyQueue = new Queue<char>(tenkeyTexts.Count);
            var tenkeyToString = TestModeInput.Instance.CreateTenkeyToStringDictionary();
            // The queue, sized to the slot count, keeps only the most recent characters, one per
            // tenkey Text; inputTime holds the time of the latest input so the highlight can be
            // cleared later.
            float? inputTime = null;
            while (true)
            {
                int inputCount = 0;
                foreach (var t2s in tenkeyToString)
                {
                    if (!TestModeInput.Instance.IsTrigger(t2s.Key))
                    {
                        continue;
                    }

                    string str = t2s.Value;
                    for (int i = 0; i < str.Length; ++i)
                    {
                        char c = str[i];
                        // A full queue drops its oldest character first, so with 4 slots and
                        // "1234" queued, a new "5" leaves "2345".
                        if (tenkeyQueue.Count >= tenkeyTexts.Count)
                        {
                            tenkeyQueue.Dequeue();
                        }
                        tenkeyQueue.Enqueue(c);
                        // Counts characters, not keys, so a key mapped to a multi-character string
                        // adds several.
                        ++inputCount;
                    }
                }

                // Slots are redrawn only on frames that brought new input.
                if (inputCount > 0)
                {
                    var list = tenkeyQueue.ToList();
                    int index = 0;
                    foreach (var t in tenkeyTexts)
                    {
                        if (index < list.Count)
                        {
                            t.text = $"{list[index]}";
                        }
                        // The last inputCount entries are this frame's new characters and turn
                        // red, while older ones and unfilled slots stay white. E.g. 4 slots
                        // holding "123" after one new "3": index 2 is red, 0 and 1 are white, and
                        // slot 3 keeps its old text in white.
                        t.color = (index < (list.Count-inputCount) || index >= list.Count)
                            ? Color.white : Color.red;
                        ++index;
                    }
                    inputTime = Time.time;
                }

                // Red marks clear once more than one second has passed since the latest input;
                // each new input restarts that second.
                if (inputTime != null && Time.time - inputTime > 1)
                {
                    tenkeyTexts.ForEach(t=> {t.color = Color.white;});
                    inputTime = null;
                }

                yield return null;
            }
        }
        private IEnumerator CoCheckUJK()
        {
            // UJKアナログ
            while (true)
            {
                dashTexts.text = UJKIO.GetBoolean(BooleanInputType.Dash) ? On : Off;
                skillTexts.text = UJKIO.GetBoolean(BooleanInputType.Skill) ? On : Off;
                attackTexts.text = UJKIO.GetBoolean(BooleanInputType.Attack) ? On : Off;
                jumpTexts.text = UJKIO.GetBoolean(BooleanInputType.Jump) ? On : Off;
                slidingTexts.text = UJKIO.GetBoolean(BooleanInputType.Sliding) ? On : Off;
                headPhoneTexts.text = UJKIO.GetBoolean(BooleanInputType.Headphone) ? On : Off;
                // Passes both the stick vector and the separate integer X and Y readings each
                // frame.
                checker.Set(UJKIO.GetVector2(Vector2InputType.Stick), UJKIO.GetInt(IntInputType.StickX), UJKIO.GetInt(IntInputType.StickY));
                yield return null;
            }
        }
    }
}
