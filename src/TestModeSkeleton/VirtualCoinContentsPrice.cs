/*
 * Shows per-content prices in two text arrays, one for basic prices and one for service-time
 * prices, each indexed by the content enum's integer value. SetPrice decides text and colour, and
 * GetBasicPrice reads a shown basic price back as a number.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TestModeSkeleton
{
    public class VirtualCoinContentsPrice : MonoBehaviour
    {
        [Tooltip("通常価格テキスト")]
        [SerializeField] private Text[] basicTexts = default;
        [Tooltip("サービスタイム価格テキスト")]
        [SerializeField] private Text[] serviceTimeTexts = default;
        [Tooltip("テキストの色を白固定にするか？")]
        [SerializeField] private bool isWhiteFixedTextColor = default;

        public void SetBasicPrice(GameContentsInfo.GameContents contents, int price, bool isLimitOrReferCredit)
        {
            // A content with no matching array entry gets null, and SetPrice then does nothing.
            var text = basicTexts.ElementAtOrDefault((int)contents);
            SetPrice(text, price, isLimitOrReferCredit, true);
        }

        public void SetTimeServicePrice(GameContentsInfo.GameContents contents, int price, bool isLimitOrReferCredit, bool isEnableServiceTime)
        {
            var text = serviceTimeTexts.ElementAtOrDefault((int)contents);
            SetPrice(text, price, isLimitOrReferCredit, isEnableServiceTime);
        }

        /// <summary>
        /// Checks run in order: disabled shows "OFF" in gray, price 0 shows "FREE" in red, any
        /// other price shows the number in yellow when it refers to credit and in white otherwise;
        /// the fixed-white setting then overrides any of these colours.
        /// </summary>
        private void SetPrice(Text text, int price, bool isReferenceToCredit, bool isEnableServiceTime)
        {
            if (text != null)
            {
                if (!isEnableServiceTime)
                {
                    text.text = "OFF";
                    text.color = Color.gray;
                }
                else if (price == 0)
                {
                    text.text = "FREE";
                    text.color = Color.red;
                }
                else
                {
                    text.text = price.ToString();
                    text.color = isReferenceToCredit ? Color.yellow : Color.white;
                }

                if (isWhiteFixedTextColor)
                {
                    text.color = Color.white;
                }
            }
        }

        /// <summary>
        /// Parses the displayed text, so "OFF", "FREE" or a missing entry all return 0.
        /// </summary>
        public int GetBasicPrice(GameContentsInfo.GameContents contents)
        {
            var text = basicTexts.ElementAtOrDefault((int)contents);

            if (text != null && int.TryParse(text.text, out var price))
                return price;

            return 0;
        }
    }
}
