/*
 * Provides the base for test-mode menu scenes. Awake binds the shared title texts, notice, help
 * and over-price object under TestModeMain and applies the test-mode language. A subclass then
 * starts CoMain through StartOrResumeMainCoroutine. CoMain runs once per frame, moving the cursor
 * over the serialized menuElements and acting on the chosen element's EventMode: loading another
 * scene, running OnCoDecide, resetting to factory settings, or saving and exiting. Subclasses
 * change the behaviour by overriding the virtual hooks and properties rather than the loop.
 * TestModeMenuElement holds each entry's text, mode and event name, and recolours its text
 * whenever its State is set.
 */
using CYNEBEX;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TestModeSkeleton.CabinetDef;

namespace TestModeSkeleton
{
    /// <summary>
    /// Subclasses supply the title strings, lock state, modification check, save and reset logic by
    /// overriding the virtual members, and drive the menu with the Start/Pause/Stop methods below.
    /// </summary>
    public class TestModeBase : SceneFlowBase
    {
        /// <summary>
        /// Used in two places: the minimum time the saving notice stays up, measured from when it
        /// was shown, and the fixed time the no-modification notice is shown.
        /// </summary>
        protected static readonly float MessageWaitingSec = 2f;
        /// <summary>
        /// Rich-text ON/OFF labels, red and white, for subclasses to put into UI texts.
        /// </summary>
        protected static readonly string On = "<color=red>ON</color>";
        protected static readonly string Off = "<color=white>OFF</color>";

        /// <summary>
        /// List order is cursor order: down moves to higher indices and wraps at the ends. CoMain
        /// does nothing if the list is empty.
        /// </summary>
        [SerializeField, TooltipAttribute("メニューリスト")]
        protected List<TestModeMenuElement> menuElements;

        /// <summary>
        /// タイトル表示UIテキスト
        /// </summary>
        private Text titleText;
        /// <summary>
        /// サブタイトル表示UIテキスト
        /// </summary>
        private Text subTitleText;
        /// <summary>
        /// サブサブタイトル表示UIテキスト
        /// </summary>
        private Text subSubTitleText;

        /// <summary>
        /// 通知
        /// </summary>
        protected TestModeNotice notice;
        /// <summary>
        /// ヘルプ
        /// </summary>
        protected TestModeHelp help;

        /// <summary>
        /// お会計
        /// </summary>
        private GameObject overPrice;

        /// <summary>
        /// カーソル移動要求
        /// </summary>
        protected Func<IReadOnlyList<TestModeMenuElement>, int, int> requestCursorChange;

        /// <summary>
        /// メインコルーチン
        /// </summary>
        private IEnumerator mainCoroutine;

        /// <summary>
        /// シーン上部に表示されるタイトル名
        /// </summary>
        protected virtual string TitleName => "";
        /// <summary>
        /// シーン上部に表示される1行目のサブ名
        /// </summary>
        protected virtual string SubTitleName => "";
        /// <summary>
        /// シーン上部に表示される2行目のサブ名
        /// </summary>
        protected virtual string SubSubTitleName => "";
        /// <summary>
        /// 操作ロック
        /// </summary>
        protected virtual bool IsMenuLocked => false;

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected void Awake()
        {
            base.Awake();

            // Paths are absolute from the scene root. A missing object leaves the field null
            // instead of throwing here.
            titleText = GameObject.Find("TestModeMain/Canvas/Title/Main/Text")?.GetComponent<UnityEngine.UI.Text>();
            subTitleText = GameObject.Find("TestModeMain/Canvas/Title/Sub/Text")?.GetComponent<UnityEngine.UI.Text>();
            subSubTitleText = GameObject.Find("TestModeMain/Canvas/Title/SubSub/Text")?.GetComponent<UnityEngine.UI.Text>();

            // notice and help are used without null checks by the exit coroutines and the
            // scene-change callbacks, so TestModeMain must carry both components.
            notice = GameObject.Find("TestModeMain")?.GetComponent<TestModeNotice>();
            help = GameObject.Find("TestModeMain")?.GetComponent<TestModeHelp>();

            // OverPriceOnOff dereferences overPrice without a null check, so
            // "TestModeMain/Canvas/OverPrice" must exist in the scene. It is looked up through the
            // menu's transform, since a page before may have hidden it.
            overPrice = GameObject.Find("TestModeMain")?.transform.Find("Canvas/OverPrice")?.gameObject;
            // Applies IsOverPrice once at startup. The same call is repeated after returning from
            // another scene and after a factory reset.
            OverPriceOnOff();

            // 入力
            SingletonBehaviour<TestModeInput>.Instance.Clear();

            // 言語
            localize.Language = CabinetManager.Lang.Data.TestModeLanguage;
            // The tag texts returned here are kept so the return callback in CoMain can apply them
            // again if the language was changed in another scene.
            localize.OriginalTexts = SingletonBehaviour<TestModeLocalization>.Instance.SetTagTexts(gameObject);

            // タイトル名
            SetTitle(TitleName, SubTitleName, SubSubTitleName);
        }
        /// <summary>
        /// メイン処理（カーソル移動、決定など）
        /// </summary>
        /// <returns></returns>
        private IEnumerator CoMain()
        {
            // メニューが無い場合は抜ける
            if (menuElements.Count == 0)
            {
                // With no elements there is no cursor, so no input is handled and no exit is
                // possible from this loop.
                yield break;
            }

            // 初期カーソル
            int currentCursor = GetFirstCursor();

            // カーソル状態リセット
            menuElements.FindAll((e) => e.State == TestModeMenuElement.TextState.Selecting).ForEach(e => e.State = TestModeMenuElement.TextState.Default);

            // メニューオン
            menuElements[currentCursor].State = TestModeMenuElement.TextState.Selecting;
            // Only OnChangeMenuOn is raised for the first element; no element receives
            // OnChangeMenuOff at start.
            OnChangeMenuOn(menuElements[currentCursor]);

            // One pass per frame. Execute has priority over up/down, and up/down over a cursor
            // request, so at most one of them is handled in a frame.
            while (true)
            {
                // Captured at the start of the frame, so OnLastUpdate gets this element even if
                // the cursor moved during the frame.
                var element = menuElements[currentCursor];

                // Called before input is read, so a subclass can set IsMenuLocked here and affect
                // this same frame.
                OnUpdate(element);

                // 決定
                if (!IsMenuLocked && SingletonBehaviour<TestModeInput>.Instance.IsMenuExecute())
                {
                    switch (element.Mode)
                    {
                        // シーン変更
                        case TestModeMenuElement.EventMode.NextScene:
                            // element.Event is the scene to load. The loop does not advance while
                            // this runs. The first callback fires once the next scene has loaded,
                            // the second once control comes back here.
                            yield return co_scene(element.Event, SceneFlowBase.CoSceneOption.SceneEnd,
                                (Scene scene, LoadSceneMode mode) => {
                                    // 次のシーンがロードされたあとに呼ばれる
                                    help.Call();
                                    // help.Call is made before the subclass hook, so OnCall sees
                                    // the help already switched.
                                    OnCall(element);
                                },

                                (Scene scene) => {
                                    // 次のシーンから戻ってきた後に呼ばれる
                                    SetTitle(TitleName, SubTitleName, SubSubTitleName);
                                    // After return the title, help and over-price display are
                                    // restored, since the other scene may have changed them.
                                    help.Return();
                                    OverPriceOnOff();

                                    // 言語設定が変わっていた場合
                                    if (localize.Language != CabinetManager.Lang.Data.TestModeLanguage)
                                    {
                                        // Only when the language differs are the stored original
                                        // texts translated again; otherwise they are left alone.
                                        localize.Language = CabinetManager.Lang.Data.TestModeLanguage;
                                        SingletonBehaviour<TestModeLocalization>.Instance.SetTagTexts(localize.OriginalTexts);
                                    }

                                    OnReturn(element);
                                }, userData
                            );
                            break;

                        // 本クラスによる独自イベント
                        case TestModeMenuElement.EventMode.Event:
                            // The loop waits for the whole subclass coroutine before reading input
                            // again.
                            yield return OnCoDecide(element);
                            break;

                        // 工場出荷時の設定にリセット
                        case TestModeMenuElement.EventMode.FactorySettings:
                            OnFactorySettings(element);
                            // Run after the reset because the reset may change what IsOverPrice
                            // returns.
                            OverPriceOnOff();
                            break;

                        // 保存して終了
                        case TestModeMenuElement.EventMode.SaveAndExit:
                        case TestModeMenuElement.EventMode.Exit:
                            // Stays true unless an override of CoMainSaveExit or CoMainExit passes
                            // false to the callback; the base versions never call it. False
                            // cancels the exit and keeps the menu running.
                            var isFinish = true;

                            if (element.Mode == TestModeMenuElement.EventMode.SaveAndExit)
                            {
                                yield return CoMainSaveExit(f => isFinish = f);
                            }
                            else
                            {
                                yield return CoMainExit(f => isFinish = f);
                            }

                            if (!isFinish)
                            {
                                // This leaves only the switch, so the loop goes on with
                                // OnLastUpdate and the next frame.
                                break;
                            }

                            // Called only once the exit is confirmed, before the scene is left.
                            OnBeforeExit(element);

                            // 前シーンに戻る
                            if (element.Event != "IgnoreExit")
                            {
                                // With the event name "IgnoreExit", Exit is skipped but the main
                                // coroutine still ends, so leaving the scene is left to
                                // OnBeforeExit or other code.
                                Exit();
                            }
                            // Ends CoMain for good. mainCoroutine still holds the finished
                            // iterator until StopMainCoroutine clears it.
                            yield break;
                    }
                }
                // 上下
                else if (!IsMenuLocked && (IsMenuUp() || IsMenuDown()))
                {
                    // Down takes priority when both buttons are held, because the direction is
                    // read from IsMenuDown. The cursor changes only if another selectable element
                    // exists.
                    currentCursor = GetNextCursor(currentCursor, IsMenuDown(), out bool isChange);

                    if (isChange)
                    {
                        ChangeMenuCursor(element, menuElements[currentCursor]);
                    }
                }
                // 他コンポーネントからのカーソル移動要求
                else if (!IsMenuLocked && requestCursorChange != null)
                {
                    // ElementAtOrDefault gives null for an index out of range, so a bad index or
                    // an unselectable target is ignored.
                    var nextIndex = requestCursorChange(menuElements, currentCursor);
                    var nextElement = menuElements.ElementAtOrDefault(nextIndex);

                    if (nextElement?.IsSelectable == true)
                    {
                        currentCursor = nextIndex;
                        ChangeMenuCursor(element, nextElement);
                    }

                    // Cleared even when the request was rejected.
                    requestCursorChange = null;
                }

                OnLastUpdate(element);
                yield return null;
            }
        }
        /// <summary>
        /// メイン処理で保存して終了を選択された場合
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator CoMainSaveExit(UnityEngine.Events.UnityAction<bool> action)
        {
            // start is taken before the notice is shown so the later wait counts the save time as
            // part of the two seconds.
            float start = Time.time;
            notice.StartNowSaving();
            // Lets one frame pass so the saving notice is on screen before OnSave runs.
            yield return null;

            OnSave();

            // Waits out the rest of MessageWaitingSec: a save taking 0.5 s leaves 1.5 s more, a
            // save taking 3 s adds no wait.
            yield return new WaitUntil(() => Time.time - start >= MessageWaitingSec);
            notice.Stop(null);
        }
        /// <summary>
        /// メイン処理で終了を選択された場合
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerator CoMainExit(UnityEngine.Events.UnityAction<bool> action)
        {
            // Without modifications this returns at once, with no notice and no save.
            if (IsModification())
            {
                // The help switches to the yes/no layout from the callback given to
                // StartSaveOrNot.
                notice.StartSaveOrNot(() =>
                {
                    help.Set(TestModeHelp.HelpType.YesOrNo, false);
                });

                // Blocks the main loop until the user answers the save prompt.
                yield return new WaitUntil(() => notice.DecidedAnswer != TestModeNotice.Answer.NoAnswer);

                if (notice.DecidedAnswer == TestModeNotice.Answer.Yes)
                {
                    yield return CoMainSaveExit(action);
                }
                else
                {
                    // Answering no skips OnSave, shows the no-modification notice for
                    // MessageWaitingSec and exits.
                    notice.StartNoModification();
                    yield return new WaitForSeconds(MessageWaitingSec);
                    notice.Stop(null);
                }

            }
        }

        /// <summary>
        /// 上ボタンが押されたか判定
        /// </summary>
        /// <returns></returns>
        protected virtual bool IsMenuUp() => SingletonBehaviour<TestModeInput>.Instance.IsMenuUp();
        /// <summary>
        /// 下ボタンが押されたか判定
        /// </summary>
        /// <returns></returns>
        protected virtual bool IsMenuDown() => SingletonBehaviour<TestModeInput>.Instance.IsMenuDown();

        /// <summary>
        /// 毎フレーム呼ばれる処理（メインコルーチンからリターンがあるより前に呼ばれる）
        /// </summary>
        /// <param name="element"></param>
        protected virtual void OnUpdate(TestModeMenuElement element) { }
        /// <summary>
        /// 毎フレーム呼ばれる処理（メインコルーチンからリターンがあった後に呼ばれる）
        /// </summary>
        /// <param name="element"></param>
        protected virtual void OnLastUpdate(TestModeMenuElement element) { }

        /// <summary>
        /// 次シーンに切り替え完了後に呼ばれる
        /// </summary>
        protected virtual void OnCall(TestModeMenuElement element) { }

        /// <summary>
        /// 前シーンに戻ったあとに呼ばれる
        /// </summary>
        /// <param name="element"></param>
        protected virtual void OnReturn(TestModeMenuElement element) { }

        /// <summary>
        /// 決定が呼ばれたあとに実行（メインコルーチンからリターンがあった後に呼ばれる）
        /// </summary>
        /// <param name="element"></param>
        protected virtual IEnumerator OnCoDecide(TestModeMenuElement element)
        {
            // Default does nothing, so an Event element returns to the loop on the same frame.
            yield break;
        }

        /// <summary>
        /// メニューオンになった場合
        /// </summary>
        protected virtual void OnChangeMenuOn(TestModeMenuElement element) { }

        /// <summary>
        /// メニューオフになった場合
        /// </summary>
        protected virtual void OnChangeMenuOff(TestModeMenuElement element) { }

        /// <summary>
        /// 工場出荷時の設定にリセットされた場合
        /// </summary>
        /// <param name="element"></param>
        protected virtual void OnFactorySettings(TestModeMenuElement element) { }

        /// <summary>
        /// 保存指示に呼ばれる
        /// </summary>
        protected virtual void OnSave() { }
        /// <summary>
        /// 終了指示に呼ばれる
        /// </summary>
        protected virtual void OnBeforeExit(TestModeMenuElement element) { }

        /// <summary>
        /// 調整したか
        /// </summary>
        /// <returns></returns>
        protected virtual bool IsModification() => false;

        /// <summary>
        /// タイトル文設定
        /// </summary>
        /// <param name="main"></param>
        /// <param name="sub"></param>
        /// <param name="subSub"></param>
        private void SetTitle(string main, string sub, string subSub)
        {
            // Each line is set separately, so an empty virtual name is still written to its text.
            SetTitle(main);
            SetSubTitle(sub);
            SetSubSubTitle(subSub);
        }
        /// <summary>
        /// タイトル文設定
        /// </summary>
        /// <param name="main"></param>
        protected void SetTitle(string main) => TestModeExtensions.TestModeUITextExtensions.SetLocalizedText(titleText, main);
        /// <summary>
        /// サブタイトル文設定
        /// </summary>
        /// <param name="sub"></param>
        protected void SetSubTitle(string sub) => TestModeExtensions.TestModeUITextExtensions.SetLocalizedText(subTitleText, sub);
        /// <summary>
        /// サブタイトル行の２行目文設定
        /// </summary>
        /// <param name="subSub"></param>
        protected void SetSubSubTitle(string subSub) => TestModeExtensions.TestModeUITextExtensions.SetLocalizedText(subSubTitleText, subSub);

        /// <summary>
        /// 初期カーソルを選択する
        /// </summary>
        /// <returns></returns>
        protected virtual int GetFirstCursor()
        {
            // Priority: the last selectable Exit, then the last selectable SaveAndExit, then the
            // first selectable element. For [NextScene, NextScene, SaveAndExit, Exit
            // (unselectable)] this returns 2.
            var i = menuElements.FindLastIndex(e => e.IsSelectable && e.Mode == TestModeMenuElement.EventMode.Exit);
            if (i >= 0) return i;

            i = menuElements.FindLastIndex(e => e.IsSelectable && e.Mode == TestModeMenuElement.EventMode.SaveAndExit);
            if (i >= 0) return i;

            i = menuElements.FindIndex(e => e.IsSelectable);
            if (i >= 0) return i;

            // Used when nothing is selectable; CoMain then marks element 0 as Selecting anyway.
            return 0;
        }
        /// <summary>
        /// 次の選択カーソルを探す
        /// </summary>
        /// <param name="start"></param>
        /// <param name="isAdd"></param>
        /// <param name="isChange"></param>
        /// <returns></returns>
        private int GetNextCursor(int start, bool isAdd, out bool isChange)
        {
            // Guards Mathf.Repeat below against a zero length.
            if (menuElements.Count == 0)
            {
                isChange = false;
                return 0;
            }

            var current = start;
            do
            {
                // Mathf.Repeat wraps in both directions. With 4 elements, start 0 and up:
                // Repeat(-1, 4) gives 3; if 3 is unselectable the next step gives 2.
                current = (int)Mathf.Repeat(current + delta(isAdd), menuElements.Count);
            }
            while (start != current && !menuElements[current].IsSelectable);

            // The loop stops back at start when no other element is selectable, which reports no
            // change.
            isChange = current != start;

            return current;

            int delta(bool add) => add ? 1 : -1;
        }

        /// <summary>
        /// シーン上部の背景を有効に
        /// </summary>
        /// <param name="flag0">Mainの背景</param>
        /// <param name="flag1">Subの背景</param>
        /// <param name="flag2">SubSubの背景</param>
        protected void EnableTitleBackGround(params bool[] flags)
        {
            // Index 0 is Main, 1 is Sub, 2 is SubSub. A missing object gives a null entry.
            var images = new List<UnityEngine.UI.Image>
            {
                GameObject.Find("TestModeMain/Canvas/Title/Main")?.GetComponent<UnityEngine.UI.Image>(),
                GameObject.Find("TestModeMain/Canvas/Title/Sub")?.GetComponent<UnityEngine.UI.Image>(),
                GameObject.Find("TestModeMain/Canvas/Title/SubSub")?.GetComponent<UnityEngine.UI.Image>(),
            };

            // Flag i applies to image i. Flags past the third find no image, and images with no
            // flag keep their current state.
            foreach (var (flag, index) in TestModeExtensions.TestModeEnumerableExtensions.Indexed(flags))
            {
                var image = images.ElementAtOrDefault(index);
                // Unity's bool conversion, so null and destroyed images are both skipped.
                if (image)
                {
                    image.enabled = flag;
                }
            }
        }
        /// <summary>
        /// シーン上部ヘルプ部分の背景を有効に
        /// </summary>
        /// <param name="flag0">0行目</param>
        /// <param name="flag1">1行目</param>
        /// <param name="flag2">2行目</param>
        /// <param name="flag3">3行目</param>
        /// <param name="flag4">4行目</param>
        /// <param name="flag5">5行目</param>
        protected void EnableHelpBackGround(params bool[] flags)
        {
            // Same scheme as the title backgrounds, over six help rows, Help0 to Help5.
            var stackImages = new List<UnityEngine.UI.Image>
            {
                GameObject.Find("TestModeMain/Canvas/Help/Help0")?.GetComponent<UnityEngine.UI.Image>(),
                GameObject.Find("TestModeMain/Canvas/Help/Help1")?.GetComponent<UnityEngine.UI.Image>(),
                GameObject.Find("TestModeMain/Canvas/Help/Help2")?.GetComponent<UnityEngine.UI.Image>(),
                GameObject.Find("TestModeMain/Canvas/Help/Help3")?.GetComponent<UnityEngine.UI.Image>(),
                GameObject.Find("TestModeMain/Canvas/Help/Help4")?.GetComponent<UnityEngine.UI.Image>(),
                GameObject.Find("TestModeMain/Canvas/Help/Help5")?.GetComponent<UnityEngine.UI.Image>(),
            };

            // Extra flags are ignored and rows without a flag are left as they are.
            foreach (var (flag, index) in TestModeExtensions.TestModeEnumerableExtensions.Indexed(flags))
            {
                var image = stackImages.ElementAtOrDefault(index);
                if (image)
                {
                    image.enabled = flag;
                }
            }
        }
        /// <summary>
        /// シーン背景
        /// </summary>
        /// <param name="isEnable"></param>
        protected void EnableBackGround(bool isEnable) => GameObject.Find("TestModeMain/Canvas/BackGround")?.SetActive(isEnable);

        /// <summary>
        /// お会計を使うかどうか
        /// </summary>
        /// <returns></returns>
        protected virtual bool IsOverPrice() => false;

        /// <summary>
        /// お会計表示切替
        /// </summary>
        protected void OverPriceOnOff()
        {
            // Shown exactly when IsOverPrice returns true.
            overPrice.SetActive(IsOverPrice());
        }

        /// <summary>
        /// メインコルーチン開始・再開
        /// </summary>
        protected void StartOrResumeMainCoroutine()
        {
            // A new CoMain is built only after StopMainCoroutine or on the first start; otherwise
            // the paused iterator continues from its last yield.
            mainCoroutine = mainCoroutine ?? CoMain();
            StartCoroutine(mainCoroutine);
        }
        /// <summary>
        /// メインコルーチン停止
        /// </summary>
        protected void StopMainCoroutine()
        {
            if (mainCoroutine != null)
            {
                // Clearing the field means the next start builds a fresh CoMain, which picks the
                // first cursor again.
                StopCoroutine(mainCoroutine);
                mainCoroutine = null;
            }
        }
        /// <summary>
        /// メインコルーチン一時停止
        /// </summary>
        protected void PauseMainCoroutine()
        {
            if (mainCoroutine != null)
            {
                // Keeps the iterator so StartOrResumeMainCoroutine can continue it.
                StopCoroutine(mainCoroutine);
            }
        }

        /// <summary>
        /// Coroutineの停止
        /// </summary>
        /// <param name="coroutine"></param>
        protected void StopCoroutine(ref Coroutine coroutine)
        {
            // Takes a ref so the caller's field is also set to null, making a second call a no-op.
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                coroutine = null;
            }
        }
        
        /// <summary>
        /// Language is the test-mode language the menu texts currently show. OriginalTexts is the
        /// map returned by SetTagTexts in Awake, used to translate again after a language change.
        /// </summary>
        private class Localize
        {
            public LanguageOptionsDef.TestMode Language { get; set; }
            public Dictionary<UnityEngine.UI.Text, string> OriginalTexts { get; set; }
        }
        Localize localize = new Localize();

        /// <summary>
        /// Both states are set before the hooks, so OnChangeMenuOff and OnChangeMenuOn already see
        /// the new cursor.
        /// </summary>
        private void ChangeMenuCursor(TestModeMenuElement current, TestModeMenuElement next)
        {
            current.State = TestModeMenuElement.TextState.Default;
            next.State = TestModeMenuElement.TextState.Selecting;
            OnChangeMenuOff(current);
            OnChangeMenuOn(next);
        }
    }

    /// <summary>
    /// テストモードで切り替える文字要素
    /// </summary>
    [Serializable]
    public class TestModeMenuElement
    {
        /// <summary>
        /// UIテキスト
        /// </summary>
        [SerializeField, FormerlySerializedAs("text"), TooltipAttribute("UIテキスト")] private Text text;
        /// <summary>
        /// イベントモード
        /// </summary>
        [SerializeField, FormerlySerializedAs("mode"), TooltipAttribute("イベントの扱い方")] private EventMode mode;
        /// <summary>
        /// イベント名（シーン名）
        /// </summary>
        [SerializeField, TooltipAttribute("イベント"), FormerlySerializedAs("event")] private string @event = "";
        /// <summary>
        /// A free string for cases that mode and event alone cannot tell apart; the base class
        /// never reads it.
        /// </summary>
        [SerializeField, TooltipAttribute("上記パラメータで判別できない場合に使用"), FormerlySerializedAs("extra")] private string extra = "";
        /// <summary>
        /// テキスト表示状態
        /// </summary>
        private TextState state;

        public EventMode Mode => mode;
        public string Event => @event;
        public string Extra => extra;
        public TextState State
        {
            get => state;
            set
            {
                // The state is stored before the null check, so IsSelectable and cursor movement
                // work even without a Text.
                state = value;
                if (text == null) return;

                switch (state)
                {
                    // Default: white and shown.
                    case TextState.Default:
                        text.color = Color.white;
                        text.gameObject.SetActive(true);
                        break;

                    // Selecting: red and shown, marking the cursor.
                    case TextState.Selecting:
                        text.color = Color.red;
                        text.gameObject.SetActive(true);
                        break;

                    // Unselectable: gray and still shown, but skipped by the cursor.
                    case TextState.UnSelctable:
                        text.color = Color.gray;
                        text.gameObject.SetActive(true);
                        break;

                    // NotActive: hides the text's GameObject and resets its colour to white.
                    case TextState.NotActive:
                        text.color = Color.white;
                        text.gameObject.SetActive(false);
                        break;
                }
            }
        }

        /// <summary>
        /// Only Default and Selecting count, so the cursor skips unselectable and inactive
        /// elements.
        /// </summary>
        public bool IsSelectable => state == TextState.Default || state == TextState.Selecting;
        /// <summary>
        /// Empty string when no Text is assigned.
        /// </summary>
        public string TextString => text?.text ?? "";

        public void StartTextBlink()
        {
            // Does nothing unless the Text carries a TestModeTextBlink component.
            text?.GetComponent<TestModeTextBlink>()?.StartBlink();
        }
        public void StopTextBlink()
        {
            text?.GetComponent<TestModeTextBlink>()?.StopBlink();
        }

        /// <summary>
        /// イベントモード
        /// </summary>
        public enum EventMode
        {
            NextScene,              // 次シーンに移動
            Event,                  // 独自イベント：OnCoDecide

            FactorySettings,        // 工場出荷時の設定にリセット
            SaveAndExit,            // 保存して終了
            Exit,                   // 終了
        }
        /// <summary>
        /// 文字表示状態
        /// </summary>
        public enum TextState
        {
            /// <summary>
            /// Shown in white and selectable.
            /// </summary>
            Default,
            /// <summary>
            /// 選択中
            /// </summary>
            Selecting,
            /// <summary>
            /// 選択不可
            /// </summary>
            UnSelctable,
            /// <summary>
            /// 表示なし（選択中を除く）
            /// </summary>
            NotActive,
        }
    }
}
