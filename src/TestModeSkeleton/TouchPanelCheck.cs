/*
 * Shows where the touch panel, or the left mouse button, is pressed on a main and a secondary
 * display. Start hides the marker templates, starts CoCheck and waits for the menu-exit input
 * before calling Exit. Each frame, CoCheck hides all markers and assigns every touch to a display
 * by comparing it with two Win32 window rectangles. It then shifts the touch by that display's
 * offset and places a pooled copy of the display's marker on its canvas, listing the coordinates
 * as it goes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

namespace TestModeSkeleton
{
    public class TouchPanelCheck : TestModeBase
    {
        [Tooltip("タッチポイント")]
        [SerializeField]
        private Text[] pointText;

        [Tooltip("タッチポイント座標")]
        [SerializeField]
        private Text pointCoordinateText;

        [Tooltip("対象キャンバス")]
        [SerializeField]
        private Canvas[] targetCanvas;

        /// <summary>
        /// Holds the state of one display. The offset is applied to raw positions, rect is the
        /// window rectangle, and pointCount is the number of pooled markers in pointList used in
        /// the current frame.
        /// </summary>
        private class ScreenData
        {
            public Vector3 offset;
            public RECT rect;
            public int pointCount;
            public List<Text> pointList = new List<Text>();
        }

        private List<Text> pointList = new List<Text>();

        /// <summary>
        /// Matches the Win32 RECT layout that GetWindowRect fills. Width and height are derived, so
        /// left 1920 and right 3840 give a width of 1920.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public int width => right - left;
            public int height => bottom - top;

            public override string ToString() => $"({left} {top} {right} {bottom})";
        }

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        public static extern int GetWindowRect(IntPtr hWnd, out RECT lpRect);

        protected override string TitleName => "<l>TOUCH PANEL CHECK</l>";

        private IEnumerator Start()
        {
            help.Set(TestModeHelp.HelpType.Exit, false);
            foreach (var point in pointText)
            {
                point.gameObject.SetActive(false);
            }

            _ = StartCoroutine(CoCheck(pointText, pointCoordinateText, targetCanvas));
            yield return new WaitUntil(() => SingletonBehaviour<TestModeInput>.Instance.IsMenuExit());

            Input.multiTouchEnabled = true;

            Exit();
        }

        /// <summary>
        /// Shifts x left by the offset and y up by it, and drops z. For example, an offset of
        /// (1920, 0) turns a touch at x 2000 into x 80 on the secondary display.
        /// </summary>
        private static Vector3 AdjustPosition(Vector3 pos, Vector3 offset) => new Vector3(pos.x - offset.x, pos.y + offset.y, 0);

        public static IEnumerator CoCheck(Text[] point, Text cordinate, Canvas[] canvas, int poolCount = 5)
        {
            foreach (var text in point)
                text.gameObject.SetActive( false );

            var rectSub = GetWindowRect("Unity Secondary Display");
            var rectMain = GetWindowRect(Application.productName);

            // There is one entry per template, but only slots 0 and 1 are filled, so point and
            // canvas are expected to hold exactly two entries, main first and secondary second.
            var screenData = new ScreenData[point.Length];

            screenData[0] = new ScreenData() { offset = new Vector3(0, 0, 9), rect = rectMain };
            screenData[1] = new ScreenData() { offset = new Vector3(rectSub.left - rectMain.left, rectSub.bottom - rectMain.bottom, 9), rect = rectSub };

            for (int idx = 0; idx < screenData.Length; idx++)
            {
                var sd = screenData[idx];
                sd.pointList = new List<Text>();
                // Prewarms the pool: each SetPos call raises pointCount, so poolCount markers are
                // created per display. DisableAll at the start of the first frame hides them again
                // and resets the counts.
                Enumerable.Range(0, poolCount).ToList().ForEach(n => SetPos(Vector3.zero, idx));
            }

            void DisableAll()
            {
                for (int idx = 0; idx < screenData.Length; idx++)
                {
                    screenData[idx].pointList.ForEach(p => p.enabled = false);
                    screenData[idx].pointCount = 0;
                }
                cordinate.text = "OFF";
            }

            int JudgeIndex(Vector3 pos)
            {
                // Window rectangles count y down from the top, while input counts it up from the
                // bottom, so y is flipped against the main window's bottom edge. A position inside
                // neither window falls back to the main display.
                var p = new Vector2(pos.x, rectMain.bottom - pos.y);
                if (p.x >= rectMain.left && p.x <= rectMain.right && p.y <= rectMain.bottom && p.y >= rectMain.top)
                    return 0;
                if (p.x >= rectSub.left && p.x <= rectSub.right && p.y <= rectSub.bottom && p.y >= rectSub.top)
                    return 1;
                return 0;
            }

            void SetPos(Vector3 pos, int idxScreen)
            {
                var sd = screenData[idxScreen];
                // The pool grows by one clone of the display's template only when every existing
                // marker is already in use this frame. Clones stay active and are shown or hidden
                // through enabled.
                if (sd.pointCount >= sd.pointList.Count)
                {
                    var text = Instantiate(point[idxScreen], point[idxScreen].transform.parent);
                    text.enabled = false;
                    text.gameObject.SetActive( true );
                    sd.pointList.Add( text );
                }
                _ = RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas[idxScreen].transform as RectTransform, pos, canvas[idxScreen].worldCamera, out var postion);
                sd.pointList[sd.pointCount].transform.localPosition = postion;
                sd.pointList[sd.pointCount].enabled = true;

                // The shared coordinate list restarts at this display's first point, replacing the
                // "OFF" that DisableAll set.
                if (sd.pointCount == 0)
                    cordinate.text = "";
                cordinate.text += ($"[{(int)pos.x},{(int)pos.y}]\n");
                sd.pointCount++;
            }

            while (true)
            {
                DisableAll();
                // Touches from SubTouchSystem take priority, and the mouse is read only when there
                // are none.
                if (Input.touchSupported && SubTouchSystem.touches is var touches && touches.Length > 0)
                {
                    foreach (var touch in touches)
                    {
                        var idx = JudgeIndex(touch.position);
                        var pos = AdjustPosition(touch.position, screenData[idx].offset);
                        SetPos(pos, idx);
                    }
                }
                else if (Input.GetMouseButton(0))
                {
                    var idx = JudgeIndex(Input.mousePosition);
                    var pos = AdjustPosition(Input.mousePosition, screenData[idx].offset);
                    SetPos(pos, idx);
                }

                if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExit())
                    break;

                yield return null;
            }
        }

        public static RECT GetWindowRect(string name)
        {
            var hwnd = FindWindow(null, name);
            _ = GetWindowRect(hwnd, out var rect);
            return rect;
        }
    }
}
