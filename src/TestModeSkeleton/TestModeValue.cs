/*
 * Holds one adjustable integer setting with a range, step, factory default and start value, and
 * mirrors it into an optional Text, Slider and fill Image. Set fixes the start value and the UI
 * targets. Change and ForcedChange move the value either by wrapping to the opposite end or by
 * clamping. Every assignment to Current redraws the UI, colouring it by whether the value equals
 * the factory default, and IsModification compares against the start value.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static TestModeSkeleton.CabinetManager;
using TestModeSkeleton.CabinetDef;

namespace TestModeSkeleton
{
    /// <summary>
    /// テストモードの値
    /// </summary>
    public class TestModeValue
    {
        /// <summary>
        /// 現在値
        /// </summary>
        private int current;

        /// <summary>
        /// 文字としてUIに表示するコンポーネント
        /// </summary>
        private Text uiText;
        /// <summary>
        /// スライダーとしてUIに表示するコンポーネント
        /// </summary>
        private Slider slider;
        /// <summary>
        /// スライダーの色変更対象のコンポーネント
        /// </summary>
        private Image sliderFillArea;

        /// <summary>
        /// 初期値
        /// </summary>
        private int start;
        /// <summary>
        /// 工場出荷時の設定になった場合の値
        /// </summary>
        private readonly int @default;

        /// <summary>
        /// 加減算値（マイナスは0に補正）
        /// </summary>
        private int delta;

        /// <summary>
        /// ループするか否か
        /// </summary>
        private readonly bool isLoop;

        /// <summary>
        /// テキストカラーの種類
        /// </summary>
        private readonly TextColorType textColorType;

        /// <summary>
        /// 表示時の変換
        /// </summary>
        private readonly Converter<int, string> converter;

        /// <summary>
        /// Every assignment, including ToDefault and ToStart, refreshes the bound UI.
        /// </summary>
        public int Current { get => current; private set { current = value; UpdateUI(); } }
        /// <summary>
        /// Without a converter the value is shown in decimal.
        /// </summary>
        public string CurrentString => converter?.Invoke(Current) ?? Current.ToString();
        /// <summary>
        /// IsDefault compares with the factory value; IsModification compares with the value given
        /// to Set.
        /// </summary>
        public bool IsDefault => Current == @default;
        public bool IsModification => Current != start;

        public int Min { get; }
        public int Max { get; }
        /// <summary>
        /// Negative steps become 0: setting -3 stores 0, and Change then leaves the value as it is.
        /// </summary>
        public int Delta { get => delta; set => delta = Math.Max(value, 0); }

        /// <summary>
        /// オフオン変換
        /// </summary>
        public static readonly Converter<int, string> ToOffOnString = (int n) => new[] { "OFF", "ON" }.ElementAtOrDefault(n) ?? n.ToString();

        /// <summary>
        /// Current stays 0 and no UI is bound until Set is called.
        /// </summary>
        public TestModeValue(int min, int max, int @default, int delta = 1, bool isLoop = true, TextColorType textColorType = TextColorType.Default, Converter<int, string> converter = null)
        {
            Min = min;
            Max = max;
            this.@default = @default;
            Delta = delta;
            this.isLoop = isLoop;
            this.textColorType = textColorType;
            this.converter = converter;
        }

        /// <summary>
        /// Copies range, default and step from a ParamSetting.
        /// </summary>
        public TestModeValue(ParamSetting param, bool isLoop = true, TextColorType textColorType = TextColorType.Default, Converter<int, string> converter = null)
            : this(param.Min, param.Max, param.Default, param.Delta, isLoop, textColorType, converter)
        {
        }

        /// <summary>
        /// 初期値を設定
        /// </summary>
        /// <param name="start"></param>
        /// <param name="uiText"></param>
        /// <param name="slider"></param>
        /// <param name="sliderFillArea"></param>
        public void Set(int start, Text uiText = null, Slider slider = null, Image sliderFillArea = null)
        {
            // Null arguments keep the components bound earlier, so Set can be called again to
            // reset the start value without rebinding.
            if (uiText != null) this.uiText = uiText;
            if (slider != null) this.slider = slider;
            if (sliderFillArea != null) this.sliderFillArea = sliderFillArea;

            // The start value is clamped first: with Min 0 and Max 10, Set(15) gives 10 for both
            // start and Current.
            Current = this.start = Mathf.Clamp(start, Min, Max);
        }

        /// <summary>
        /// 現在値を加算減算する
        /// </summary>
        /// <param name="isAdd"></param>
        /// <returns>最小/最大値による範囲内に収めて変更されたかどうか</returns>
        public bool Change(bool isAdd)
        {
            // Wrapping jumps to the opposite end, not by the overshoot: with Min 0, Max 10, Delta
            // 3 and Current 9, adding gives 12, which becomes 0; with Current 1, subtracting gives
            // -2, which becomes 10.
            var answer = Current + Delta * (isAdd ? 1 : -1);

            if (isLoop)
            {
                if (answer < Min)
                {
                    answer = Max;
                }

                if (answer > Max)
                {
                    answer = Min;
                }
            }
            else
            {
                // Without looping, adding at Current 10 gives 12, clamped back to 10, so Change
                // returns false.
                answer = Mathf.Clamp(answer, Min, Max);
            }

            var isChanged = Current != answer;
            Current = answer;
            return isChanged;
        }
        /// <summary>
        /// 値を強制的に変更する
        /// </summary>
        /// <param name="value"></param>
        public void ForcedChange(int value)
        {
            // Same range rules as Change, applied to an absolute value: with looping, 11 becomes
            // Min and -1 becomes Max.
            if (isLoop)
            {
                if (value < Min)
                {
                    value = Max;
                }

                if (value > Max)
                {
                    value = Min;
                }
            }
            else
            {
                value = Mathf.Clamp(value, Min, Max);
            }

            Current = value;
        }

        /// <summary>
        /// 工場出荷時の設定にリセットする
        /// </summary>
        public void ToDefault()
        {
            // The default is assigned as given, without a range check.
            Current = @default;
        }
        /// <summary>
        /// 初期値にリセットする
        /// </summary>
        public void ToStart()
        {
            Current = start;
        }

        /// <summary>
        /// 選択できなくする
        /// </summary>
        public void ToUnSelectable()
        {
            // Only the text turns gray. The slider and fill keep their look, and the next value
            // change or FromUnSelectable restores the normal colour.
            if (uiText)
            {
                uiText.color = Color.gray;
            }
        }
        /// <summary>
        /// 選択できるようにする
        /// </summary>
        public void FromUnSelectable()
        {
            UpdateUI();
        }

        /// <summary>
        /// UI更新
        /// </summary>
        private void UpdateUI()
        {
            if (uiText)
            {
                TestModeExtensions.TestModeUITextExtensions.SetLocalizedText(uiText, CurrentString);

                switch (textColorType)
                {
                    case TextColorType.Default:
                        // Default colouring shows green at the factory value and red once changed.
                        uiText.color = IsDefault ? Color.green : Color.red;
                        break;

                    case TextColorType.OnlyYellow:
                        uiText.color = Color.yellow;
                        break;

                    case TextColorType.OnlyWhite:
                        uiText.color = Color.white;
                        break;
                }
            }

            if (slider)
            {
                // Current is divided by the width of the range: with Min 0, Max 10 and Current 5
                // the slider shows 0.5.
                slider.value = 1f * Current / (Max - Min);
            }

            if (sliderFillArea)
            {
                // The fill colour follows the factory default whatever textColorType is set.
                sliderFillArea.color = IsDefault ? Color.green : Color.red;
            }
        }

        /// <summary>
        /// テキストカラー変更タイプ
        /// </summary>
        public enum TextColorType
        {
            /// <summary>
            /// デフォルト
            /// </summary>
            Default,
            /// <summary>
            /// 黄色のみ
            /// </summary>
            OnlyYellow,
            /// <summary>
            /// 白色のみ
            /// </summary>
            OnlyWhite,
        }
    }
}
