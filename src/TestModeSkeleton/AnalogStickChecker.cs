/*
 * Holds the stick calibration for the check screen and draws it. AnalogStick keeps centre, min and
 * max per axis plus a shared ignore percent. It reads raw values from UJKIO and turns them into
 * calibrated values through AnalogStickCalibration.GetCalibratedData, negating Y.
 * AnalogStickChecker is the view: it sets the prompt and coordinate texts, moves a cursor inside a
 * rectangle in proportion to the calibrated values, and scales a dead-zone image by the ignore
 * percent.
 */
using UnityEngine;
using UnityEngine.UI;
using TestModeSkeleton.TestModeExtensions;

namespace TestModeSkeleton
{
    internal class AnalogStick
    {
        public AnalogStickCalibration.SaveData.Stick X { get; set; } = new AnalogStickCalibration.SaveData.Stick();
        public AnalogStickCalibration.SaveData.Stick Y { get; set; } = new AnalogStickCalibration.SaveData.Stick();
        public int IgnorePercent { get; set; }

        /// <summary>
        /// 各ステイックごとにTestModeValue クラスから各値を一括設定する Set メソッド
        /// </summary>
        /// <param name="options">TestModeValue クラスから設定する値</param>
        public void Set(System.Collections.Generic.Dictionary<string, TestModeValue> options)
        {
            // Needs all seven keys X/Cen, X/Min, X/Max, Y/Cen, Y/Min, Y/Max and IgnorePercent; a
            // missing key makes the dictionary indexer throw KeyNotFoundException.
            X.Set(options["X/Cen"].Current, options["X/Min"].Current, options["X/Max"].Current);
            Y.Set(options["Y/Cen"].Current, options["Y/Min"].Current, options["Y/Max"].Current);
            IgnorePercent = options["IgnorePercent"].Current;
        }

        /// <summary>
        /// X軸のキャリブレーション前のInput.GetInt値取得
        /// </summary>
        /// <returns></returns>
        public int GetRawX()
        {
            return UJKIO.GetInt(IntInputType.StickX);
        }

        /// <summary>
        /// Y軸のキャリブレーション前のInput.GetInt値取得
        /// </summary>
        /// <returns></returns>
        public int GetRawY()
        {
            return UJKIO.GetInt(IntInputType.StickY);
        }

        /// <summary>
        /// X軸のキャリブレーション後の値
        /// </summary>
        /// <returns></returns>
        public float GetX()
        {
            // Each call takes a fresh raw reading and applies the current X calibration and the
            // shared ignore percent.
            return AnalogStickCalibration.GetCalibratedData(GetRawX(), X.Center, X.Min, X.Max, IgnorePercent);
        }

        /// <summary>
        /// Y軸のキャリブレーション後の値
        /// </summary>
        /// <returns></returns>
        public float GetY()
        {
            // The calibrated Y is negated, so the cursor and readouts show it with the opposite
            // sign to GetCalibratedData's result.
            return -1 * AnalogStickCalibration.GetCalibratedData(GetRawY(), Y.Center, Y.Min, Y.Max, IgnorePercent);
        }

    }

    public class AnalogStickChecker : MonoBehaviour
    {
        /// <summary>
        /// 必要なGameObject
        /// </summary>
        [SerializeField, Tooltip("操作指示")] Text promptText;
        [SerializeField, Tooltip("現在の座標など")] Text coordinatesText;
        [SerializeField, Tooltip("カーソルの動く範囲")] RectTransform cursorPositon;
        [SerializeField, Tooltip("カーソル位置")] Text cursorText;
        [SerializeField, Tooltip("無視する領域")] Image ignoreImage;

        /// <summary>
        /// 操作指示を変更する
        /// </summary>
        /// <param name="text"></param>
        public void SetPrompt(string text)
        {
            promptText.SetLocalizedText(text);
        }

        /// <summary>
        /// 座標情報部を変更する
        /// </summary>
        /// <param name="text"></param>
        public void SetCoodinates(string text)
        {
            coordinatesText.SetLocalizedText(text);
        }

        /// <summary>
        /// カーソルのポジション変更
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void SetCursor(float x, float y)
        {
            // Each value is scaled by half the rectangle's size. With a width of 400, x = 1 gives
            // 200 and x = -0.5 gives -100.
            Vector2 setPos = new Vector2(x * cursorPositon.sizeDelta.x / 2, y * cursorPositon.sizeDelta.y / 2);
            cursorText.transform.localPosition = setPos;
        }

        /// <summary>
        /// 無効エリアのスケール変更
        /// </summary>
        /// <param name="ignorePercent"></param>
        public void SetIgnore(int ignorePercent)
        {
            // The percent maps straight to a uniform scale: 25 gives 0.25, and 0 shrinks the image
            // to nothing.
            Vector2 scale = new Vector2(ignorePercent / 100f, ignorePercent / 100f);
            ignoreImage.transform.localScale = scale;
        }

        /// <summary>
        /// 外部からの一括処理、特定のもののみ更新する場合は個別処理を使用する
        /// </summary>
        /// <param name="coordinatesText"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="ignorePercent"></param>
        public void Set(string coordinatesText, float x, float y, int ignorePercent = 0)
        {
            // ignorePercent defaults to 0, so callers that omit it hide the dead-zone image.
            SetCoodinates(coordinatesText);
            SetCursor(x, y);
            SetIgnore(ignorePercent);
        }

        public void Set(Vector2 input, float rawX, float rawY)
        {
           
            // The Vector2 supplies the calibrated pair for both the text and the cursor, and the
            // floats are shown only as raw values; no dead zone is drawn.
            Set(DefaultCoordinatesText(input.x, input.y, rawX, rawY), input.x, input.y);
        }

        /// <summary>
        /// 指定がなかったら使う座標の更新処理
        /// </summary>
        /// <returns></returns>
        public static string DefaultCoordinatesText(float x, float y, float rawX, float rawY)
        {
            // The custom format has positive, negative and zero sections. 0.25 prints +0.2500,
            // -0.25 prints -0.2500, and zero prints with a leading space so the columns line up.
            // Raw values are padded to five digits.
            return $"X:<color={GetColor(x)}>{x:+0.0000;-0.0000; 0.0000} ({rawX:00000})</color>\n" +
            $"Y:<color={GetColor(y)}>{y:+0.0000;-0.0000; 0.0000} ({rawY:00000})</color>";

            string GetColor(float v)
            {
                // Mathf.Approximately treats values within a tiny tolerance of zero as zero, so
                // only a nonzero calibrated value is drawn red.
                if (!Mathf.Approximately(v, 0))
                {
                    return "red";
                }
                return "white";
            }
        }
    }
}
