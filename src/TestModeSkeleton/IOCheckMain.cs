/*
 * Runs the I/O check menu screen. Start sets the help, shows the analog stick focus marker when
 * the stick still needs initialising, and starts the main coroutine. OnCall hides the scene's own
 * objects while a submenu is open, and OnReturn shows them again and refreshes the marker.
 * GetFirstCursor puts the first cursor on the AnalogStickCheck row when initialising is needed and
 * on the InputCheck row otherwise.
 */
using UnityEngine;

namespace TestModeSkeleton
{
    public class IOCheckMain : TestModeBase
    {
        /// <summary>
        /// 必要な生成オブジェクト
        /// </summary>
        [SerializeField, Tooltip("シーン固有オブジェクト")] GameObject[] uniqueObjects;
        [SerializeField] GameObject focusAnalogCheck;

        /// <summary>
        /// メニュー内に表示されるタイトル名
        /// </summary>
        protected override string TitleName => "<l>I/O CHECK</l>";

        private void Start()
        {
            help.Set(TestModeHelp.HelpType.SelectExecute, false);

            UpdateFocus();

            StartOrResumeMainCoroutine();
        }

        /// <summary>
        /// 各メニューが開かれた際のギミック
        /// </summary>
        protected override void OnCall(TestModeMenuElement element)
        {
            System.Array.ForEach(uniqueObjects, o => o.SetActive(false));
        }

        protected override void OnReturn(TestModeMenuElement element)
        {
            System.Array.ForEach(uniqueObjects, o => o.SetActive(true));
            UpdateFocus();
        }

        /// <summary>
        /// アナログスティックの初期化が済んでいない
        /// </summary>
        void UpdateFocus()
        {
            // The marker is re-evaluated on each return, so it reflects NeedInitialize as it
            // stands after a submenu closes.
            focusAnalogCheck.SetActive(CabinetManager.AStick.Data.NeedInitialize);
        }

        /// <summary>
        /// 起動時のカーソル位置を決める
        /// </summary>
        protected override int GetFirstCursor()
        {
            if (CabinetManager.AStick.Data.NeedInitialize)
            {
                int index;
                // FindLastIndex takes the last selectable row with this event; if none matches it
                // returns -1 and the base cursor is used.
                index = menuElements.FindLastIndex(e =>
                {
                    if (e.IsSelectable && (e.Event.CompareTo("AnalogStickCheck") == 0))
                    {
                        return true;
                    }
                    return false;
                });

                if (index >= 0)
                {
                    return index;
                }
                return base.GetFirstCursor();
            }
            else
            {
                int index;
                // Same lookup for InputCheck, again falling back to the base cursor when no
                // selectable row has that event.
                index = menuElements.FindLastIndex(e =>
                {
                    if (e.IsSelectable && (e.Event.CompareTo("InputCheck") == 0))
                    {
                        return true;
                    }
                    return false;
                });

                if (index >= 0)
                {
                    return index;
                }
                return base.GetFirstCursor();
            }
        }

    }
}
