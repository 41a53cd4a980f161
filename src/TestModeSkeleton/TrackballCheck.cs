/*
 * Moves a marker across a canvas by the trackball's per-frame X and Y input and shows the latest
 * deltas. This continues until the menu-exit input, after which Start calls Exit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TestModeSkeleton
{
    public class TrackballCheck : TestModeBase
    {
        [Tooltip("ポイント")]
        [SerializeField]
        private Text pointText;

        [Tooltip("ポイント座標")]
        [SerializeField]
        private Text pointCoordinateText;

        [Tooltip("対象のCanvas")]
        [SerializeField]
        private RectTransform canvas;

        protected override string TitleName => "<l>TRACKBALL CHECK</l>";

        private IEnumerator Start()
        {
            help.Set(TestModeHelp.HelpType.Exit, false);
            yield return CoCheck();
            Exit();
        }

        private IEnumerator CoCheck()
        {
            var sumX = 0f;
            var sumY = 0f;
            while (true)
            {
                (sumX, sumY) = Clamp(sumX + X, sumY + Y);
                // The clamped sum is stored back, so pushing against an edge builds up no hidden
                // travel.
                pointText.transform.localPosition = new Vector2(sumX, sumY);
                // The format shows the sign, for example +3, -2 or 0.
                pointCoordinateText.text = $"[{X:+0;-0;0},{Y:+0;-0;0}]";
                if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExit())
                    break;

                yield return null;
            }
        }
        /// <summary>
        /// Keeps the whole marker inside the canvas. For example, a 1920×1080 canvas with a 40×40
        /// marker allows x from -940 to 940.
        /// </summary>
        private (float, float) Clamp(float x, float y)
        {
            var half = pointText.rectTransform.sizeDelta / 2;
            var half2 = canvas.sizeDelta / 2;
            return (Mathf.Clamp(x, -half2.x + half.x, half2.x - half.x), Mathf.Clamp(y, -half2.y + half.y, half2.y - half.y));
        }

        private int X => UJKIO.GetInt(IntInputType.TrackBallX);
        private int Y => UJKIO.GetInt(IntInputType.TrackBallY);
    }
}
