/*
 * Collects a masked numeric password whose length equals the number of result texts. Awake builds
 * the key-to-text map and a space-filled buffer of that length, then hides the body. Update runs
 * only while the body is active and not yet full, and it appends the characters mapped to each
 * triggered key, showing "*" for each. Callers read Input or InputWithHyphen once IsFinished
 * reports true.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TestModeSkeleton
{
    public class VirtualCoinPassWord : MonoBehaviour
    {
        [Tooltip("パスワード本体")]
        [SerializeField] private GameObject body = default;
        public GameObject Body => body;
        [Tooltip("パスワード結果")]
        [SerializeField] private List<Text> texts = default;

        private List<char> inputs = default;
        private int count = 0;
        public string Input => string.Join("", inputs);

        private ReadOnlyDictionary<TestModeInput.Key, string> tenkeyToString;

        void Awake()
        {
            tenkeyToString = SingletonBehaviour<TestModeInput>.Instance.CreateTenkeyToStringDictionary();

            // The buffer length comes from the text count, so adding a result text lengthens the
            // password.
            inputs = new List<char>(Enumerable.Repeat(' ', texts.Count));
            texts.ForEach(t => t.text = "");

            body.SetActive(false);
        }

        void Update()
        {
            if (!body.activeSelf || IsFinished()) return;

            // Clear resets the count and blanks the texts, so the next keys overwrite the buffer
            // from the start.
            if (SingletonBehaviour<TestModeInput>.Instance.IsTrigger(TestModeInput.Key.TenkeyClear))
            {
                inputs.ForEach(c => c = ' ');
                texts.ForEach(t => t.text = "");
                count = 0;
                return;
            }

            // Every key triggered in the same frame is handled, in the map's iteration order.
            foreach (var tenkey in tenkeyToString)
            {
                if (SingletonBehaviour<TestModeInput>.Instance.IsTrigger(tenkey.Key))
                {
                    var s = tenkey.Value;

                    // A key may map to several characters; ones that do not fit once the buffer is
                    // full are dropped.
                    for (int i = 0; i < s.Length; i++)
                    {
                        var c = s[i];

                        if (count < texts.Count)
                        {
                            inputs[count] = c;
                            texts[count].text = "*";
                            count++;
                        }
                    }
                }
            }
        }

        public void SetActive(bool isEnable)
        {
            body.SetActive(isEnable);
        }

        public bool IsFinished() => count >= texts.Count;

        public string InputWithHyphen()
        {
            // Splits at the midpoint, so "12345678" becomes "1234-5678"; with an odd length of 7
            // the hyphen goes after the third character.
            return Input.Insert(Input.Length / 2, "-");
        }
    }
}
