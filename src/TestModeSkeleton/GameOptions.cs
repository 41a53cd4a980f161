/*
 * Edits the game options (shop close, close time, private match, match code and team) on a
 * TestModeBase menu. Start copies values from CabinetManager.Game's Data and unSaveData into
 * TestModeValue entries bound to texts, sets which dependent rows are active, and then runs a
 * StateFuncManager forever alongside CoUpdateText. When OnUpdate sees an attempt to turn shop
 * close on while the clock is uninitialised, it only sets a request flag. StateMenu reads that
 * flag on its next update, pauses the main coroutine and shows StateClockError until exit. The
 * match code is edited one digit at a time through numberCursor, which also locks the menu while a
 * digit is selected. OnSave writes every option back and saves.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CabinetManager = TestModeSkeleton.CabinetManager;

namespace TestModeSkeleton
{
    public class GameOptions : TestModeBase
    {
        /// <summary>
        /// 必要な生成オブジェクト
        /// </summary>
        [SerializeField, Tooltip("閉店設定")] Text shopCloseText;
        [SerializeField, Tooltip("閉店時間")] Text shopCloseTimeText;
        [SerializeField, Tooltip("限定マッチング")] Text privateMatchText;
        [SerializeField, Tooltip("マッチングコード")] Text matchCodeText;
        [SerializeField, Tooltip("チーム")] Text teamText;

        /// <summary>
        /// テスト用オブジェクトの保持
        /// </summary>
        Dictionary<string, TestModeValue> options =
            new Dictionary<string, TestModeValue>
            {
                { "ShopClose",
                    new TestModeValue(
                        TestModeSkeleton.CabinetDef.GameOptionsDef.ShopCloseSetting,
                        true,
                        TestModeValue.TextColorType.Default,
                        TestModeValue.ToOffOnString)
                },
                { "ShopCloseTime",
                    new TestModeValue(
                        TestModeSkeleton.CabinetDef.GameOptionsDef.ShopCloseTimeSetting,
                        true,
                        TestModeValue.TextColorType.Default,
                        n => $"{System.TimeSpan.FromMinutes(n).ToString(@"hh\:mm")} (<l>24-HOUR CLOCK</l>)")
                },
                { "PrivateMatch",
                    new TestModeValue(
                        TestModeSkeleton.CabinetDef.GameOptionsDef.PrivateMatchSetting,
                        true,
                        TestModeValue.TextColorType.Default,
                        TestModeValue.ToOffOnString)
                },
                { "MatchCode",
                    new TestModeValue(
                        TestModeSkeleton.CabinetDef.GameOptionsDef.MatchCodeSetting,
                        true,
                        TestModeValue.TextColorType.Default,
                        n => $"{n:0000}")
                },
                { "Team",
                    new TestModeValue(
                        TestModeSkeleton.CabinetDef.GameOptionsDef.TeamSetting,
                        true,
                        TestModeValue.TextColorType.OnlyWhite,
                        n =>
                        {
                            // Only Team A and B have labels; any other value shows as an empty
                            // string.
                            switch(n)
                            {
                                case (int)CabinetDef.GameOptionsDef.Team.A:
                                    return "A";
                                case (int)CabinetDef.GameOptionsDef.Team.B:
                                    return "B";
                            }
                            return "";
                        })
                },
            };

        /// <summary>
        /// Which match code digit is being edited. The first four values select a digit from left
        /// to right, and Default means none; with Default the menu is unlocked and the offset
        /// inputs are ignored.
        /// </summary>
        private enum NumberCursor
        {
            FirstDigit,
            FirstTwoDigit,
            FirstThreeDigit,
            FirstFourDigit,
            Default,
        }
        private NumberCursor numberCursor = NumberCursor.Default;

        /// <summary>
        /// メニュー内に表示されるタイトル名
        /// </summary>
        protected override string TitleName => "<l>GAME OPTIONS</l>";

        /// <summary>
        /// メニュー操作を現在ロックしているか
        /// </summary>
        protected override bool IsMenuLocked => numberCursor != NumberCursor.Default;

        /// <summary>
        /// Set by OnUpdate and consumed by StateMenu; it starts as Waiting, the enum's first value.
        /// </summary>
        private RequestSateInStateMenu request;

        /// <summary>
        /// コルーチンの開始
        /// </summary>
        IEnumerator Start()
        {
            //各オプションに使用するデータを代入
            options["ShopClose"].Set((int)CabinetManager.Game.Data.ShopClose, shopCloseText);
            // ShopCloseTime holds minutes and is displayed as hh:mm, e.g. 570 shows as 09:30.
            options["ShopCloseTime"].Set(CabinetManager.Game.Data.ShopCloseTime, shopCloseTimeText);
            // PrivateMatch, MatchCode and Team come from unSaveData, while the shop close settings
            // come from the saved Data.
            options["PrivateMatch"].Set((int)CabinetManager.Game.unSaveData.PrivateMatch, privateMatchText);
            // MatchCode is given no Text here, because CoUpdateText writes matchCodeText itself so
            // it can colour the selected digit.
            options["MatchCode"].Set((int)CabinetManager.Game.unSaveData.MatchCode);
            options["Team"].Set((int)CabinetManager.Game.unSaveData.Team, teamText);
            //ShopCloseTimeメニューをShopCloseの設定によってOn/Offする
            ShopCloseTimeOnOff();
            // Both helpers read CurrentString, so they must run after the option values are
            // loaded.
            MatchCodeOnOff();

            //ステートマネージャの設定
            StateFuncManager manager =
                new StateFuncManager(StateMenu);

            // CoUpdateText runs every frame independently of the state machine below.
            StartCoroutine(CoUpdateText());

            while (true)
            {
                // The loop has no exit condition, so the state machine is updated every frame for
                // as long as the coroutine runs.
                manager.Update();
                yield return null;
            }
        }

        /// <summary>
        /// メニュー状態
        /// </summary>
        void StateMenu(StateFuncManager manager, object param)
        {
            //初回時の処理
            if (manager.IsStart)
            {
                // This branch also runs on return from StateClockError, resuming the main
                // coroutine paused there.
                StartOrResumeMainCoroutine();
            }

            switch (request)
            {
                case RequestSateInStateMenu.Waiting:
                    break;
                // The request is reset before the switch, so each request leads into the error
                // state once.
                case RequestSateInStateMenu.ClockError:

                    //Stateを変更する生成オブジェクトのリクエストリセット
                    request = RequestSateInStateMenu.Waiting;

                    //メインコルーチンの休止
                    PauseMainCoroutine();

                    //クロックエラーの設定画面に移行
                    manager.Change(StateClockError);

                    break;
            }
        }

        /// <summary>
        /// クロックエラー状態
        /// </summary>
        void StateClockError(StateFuncManager manager, object param)
        {
            //初回時の処理
            if (manager.IsStart)
            {
                //時計の異常を知らせ、Exitに移動するように要求を出す
                notice.StartFirstSetClock(() => help.SaveAndSet(TestModeHelp.HelpType.Exit));
            }

            //操作コマンド終了 -> 閉店設定状態に強制移動
            if(SingletonBehaviour<TestModeInput>.Instance.IsMenuExit())
            {
                //設定画面を一度抜けたら直前まで選択していた項目の入力表示に戻す
                notice.Stop(() => help.SetFromSave());
                // Switching back runs StateMenu's IsStart branch, which resumes the main
                // coroutine.
                manager.Change(StateMenu);
            }

        }

        /// <summary>
        /// オプション決定時に変化
        /// </summary>
        protected override void OnUpdate(TestModeMenuElement element)
        {
            //メニューにある時の動作
            if (options.ContainsKey(element.Event))
            {
                // Rows whose Event has no entry in options are ignored here.
                switch (element.Event)
                {
                    case "ShopClose":
                        // 閉店設定時なら押した方向のボタンに応じて値を変更
                        if (SingletonBehaviour<TestModeInput>.Instance.IsAddValueTrigger() || SingletonBehaviour<TestModeInput>.Instance.IsSubValueTrigger())
                        {
                            //時計の初期化が終わっておらず、かつ「OFF」から「ON」に変更する場合エラー画面を表示
                            if (!CabinetManager.Clock.Data.Initialized && options["ShopClose"].CurrentString == "OFF")
                            {
                                // This is checked before the value changes. With the clock
                                // uninitialised and ShopClose showing OFF, either direction raises
                                // the request and the value stays OFF.
                                request = RequestSateInStateMenu.ClockError;
                            }
                            else
                            {
                                options[element.Event].Change(SingletonBehaviour<TestModeInput>.Instance.IsAddValueTrigger());
                                // ShopCloseTime is active only while ShopClose shows ON.
                                ShopCloseTimeOnOff(); //閉店時刻項目のOn/Off更新
                            }
                        }
                        break;

                    case "PrivateMatch":
                        // 押した方向のボタンに応じて値を変更
                        if (SingletonBehaviour<TestModeInput>.Instance.IsAddValueTrigger() || SingletonBehaviour<TestModeInput>.Instance.IsSubValueTrigger())
                        {
                            options[element.Event].Change(SingletonBehaviour<TestModeInput>.Instance.IsAddValueTrigger());
                            // The MatchCode and Team rows follow the PrivateMatch ON/OFF text.
                            MatchCodeOnOff();
                        }
                        break;

                    case "MatchCode":
                        // マッチングコードの設定をする

                        element.State = (numberCursor == NumberCursor.Default) ? TestModeMenuElement.TextState.Selecting : TestModeMenuElement.TextState.Selecting;

                        //表示上のHELP欄を書き換える
                        help.Set((element.State == TestModeMenuElement.TextState.Selecting) ? TestModeHelp.HelpType.SelectChange : TestModeHelp.HelpType.SelectExecute, false);

                        // カーソル移動
                        if (SingletonBehaviour<TestModeInput>.Instance.IsGameAddNumberCursor() || SingletonBehaviour<TestModeInput>.Instance.IsGameSubNumberCursor())
                        {
                            // Cursor moves cycle through all five NumberCursor values including
                            // Default, so stepping past the last digit unlocks the menu again.
                            numberCursor = GetNextNumberCursor(numberCursor, SingletonBehaviour<TestModeInput>.Instance.IsGameAddNumberCursor());
                        }
                        // マッチングコードのインクリメント、デクリメント
                        else if ((SingletonBehaviour<TestModeInput>.Instance.IsGameOptionsAddOffset() || SingletonBehaviour<TestModeInput>.Instance.IsGameOptionsSubOffset()) && numberCursor != NumberCursor.Default)
                        {
                            // Digit edits happen only while a digit is selected.
                            ChangeMatchCode(SingletonBehaviour<TestModeInput>.Instance.IsGameOptionsAddOffset());
                        }
                        break;

                    default:
                        // それ以外の場合は常に値を変更
                        if (SingletonBehaviour<TestModeInput>.Instance.IsAddValueTrigger() || SingletonBehaviour<TestModeInput>.Instance.IsSubValueTrigger())
                        {
                            // Covers ShopCloseTime and Team; true means add, and add wins if both
                            // inputs fire in one frame.
                            options[element.Event].Change(SingletonBehaviour<TestModeInput>.Instance.IsAddValueTrigger());
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// メニューにカーソルが合った場合
        /// </summary>
        protected override void OnChangeMenuOn(TestModeMenuElement element)
        {
            //element.Eventは Exit　など
            switch (element.Event)
            {
                case "ShopClose":
                case "ShopCloseTime":
                case "Team":
                case "PrivateMatch":
                case "MatchCode":

                    //表示上のHELP欄をSelectChange (SELECT/CHANGE) に書き換える
                    help.Set(TestModeHelp.HelpType.SelectChange, false);
                    break;

                default:

                    //表示上のHELP欄をSelectExecute (SELECT/EXECUTE) に書き換える
                    help.Set(TestModeHelp.HelpType.SelectExecute, false);
                    break;
            }
        }

        /// <summary>
        /// 初期設定状態
        /// </summary>
        protected override void OnFactorySettings(TestModeMenuElement element)
        {
            //登録してある全てのオプション項目を初期値にする
            options.Values.ToList().ForEach(v => v.ToDefault());

            //ShopCloseTimeメニューをShopCloseの設定によってOn/Offする
            ShopCloseTimeOnOff();

            // The MatchCode and Team rows are set NotActive directly here rather than through
            // MatchCodeOnOff.
            menuElements.FindAll(e => e.Event == "MatchCode" || e.Event == "Team").ForEach(e => e.State = TestModeMenuElement.TextState.NotActive);
        }

        /// <summary>
        /// オプションの決定時
        /// </summary>
        protected override void OnSave()
        {
            // キャビネット設定の保存

            CabinetManager.Game.Data.ShopClose = (CabinetDef.GameOptionsDef.ShopClose)options["ShopClose"].Current;
            CabinetManager.Game.Data.ShopCloseTime = options["ShopCloseTime"].Current;
            CabinetManager.Game.unSaveData.PrivateMatch = (CabinetDef.GameOptionsDef.PrivateMatch)options["PrivateMatch"].Current;
            CabinetManager.Game.unSaveData.MatchCode = options["MatchCode"].Current;
            CabinetManager.Game.unSaveData.Team = (CabinetDef.GameOptionsDef.Team)options["Team"].Current;
            // Game.Save is given the current clock time and the coin data along with the written
            // options.
            CabinetManager.Game.Save(CabinetManager.Clock.GetTime(), CabinetManager.Coin.Data);
        }

        /// <summary>
        /// 表示から又は設定から、値が変更されたか(必要なもののみ)
        /// </summary>
        protected override bool IsModification()
        {
            //options の中に一つでも変更された状態になったものがあったら条件を満たし、変更前後が全て元の状態に戻されたらfalseとなる
            return options.Values.Any(v => v.IsModification);
        }

        /// <summary>
        /// ShopCloseTimeメニューのOn/Offを設定する
        /// </summary>
        void ShopCloseTimeOnOff()
        {
            // Compares the ON/OFF text produced by ToOffOnString, not the numeric value.
            bool isActive = (options["ShopClose"].CurrentString == "ON");
            menuElements.FindAll(e => e.Event == "ShopCloseTime")
                .ForEach(e => e.State = isActive ? TestModeMenuElement.TextState.Default : TestModeMenuElement.TextState.NotActive);
        }

        void MatchCodeOnOff()
        {
            bool isActive = (options["PrivateMatch"].CurrentString == "ON");
            menuElements.FindAll(e => e.Event == "MatchCode" || e.Event == "Team")
                .ForEach(e => e.State = isActive ? TestModeMenuElement.TextState.Default : TestModeMenuElement.TextState.NotActive);
        }
        NumberCursor GetNextNumberCursor(NumberCursor current, bool isAdd)
        {
            // Mathf.Repeat wraps over the five NumberCursor values. From Default (4), adding gives
            // 5, which wraps to FirstDigit (0); from FirstDigit, subtracting gives -1, which wraps
            // to Default (4).
            current = (NumberCursor)Mathf.Repeat((int)numberCursor + (isAdd ? 1 : -1), TestModeUtility.EnumLength<NumberCursor>());
            return current;
        }

        void ChangeMatchCode(bool isAdd)
        {
            // The code is split into digits from lowest to highest: 1234 gives matchCode = {4, 3,
            // 2, 1}, so index 3 is the leftmost digit.
            int digit = 1;
            int[] matchCode = new int[4];
            for (int i = 0; i < matchCode.Length; ++i)
            {
                matchCode[i] = (options["MatchCode"].Current / digit) % 10;
                digit *= 10;
            }

            switch (numberCursor)
            {
                case NumberCursor.FirstDigit:
                    // FirstDigit edits the leftmost digit. C# % keeps the sign, so 0 - 1 gives -1,
                    // which the check turns into 9; 9 + 1 gives 10 % 10 = 0.
                    matchCode[3] = (matchCode[3] + (isAdd ? 1 : -1)) % 10;
                    if (matchCode[3] < 0)
                    {
                        matchCode[3] = 9;
                    }
                    break;
                case NumberCursor.FirstTwoDigit:
                    matchCode[2] = (matchCode[2] + (isAdd ? 1 : -1)) % 10;
                    if (matchCode[2] < 0)
                    {
                        matchCode[2] = 9;
                    }
                    break;
                case NumberCursor.FirstThreeDigit:
                    matchCode[1] = (matchCode[1] + (isAdd ? 1 : -1)) % 10;
                    if (matchCode[1] < 0)
                    {
                        matchCode[1] = 9;
                    }
                    break;
                case NumberCursor.FirstFourDigit:
                    matchCode[0] = (matchCode[0] + (isAdd ? 1 : -1)) % 10;
                    if (matchCode[0] < 0)
                    {
                        matchCode[0] = 9;
                    }
                    break;
            }

            // Digits are recombined with index 3 as thousands, so raising FirstDigit on 1234
            // yields 2234.
            options["MatchCode"].ForcedChange(matchCode[3] * 1000 + matchCode[2] * 100 + matchCode[1] * 10 + matchCode[0]);
        }

        IEnumerator CoUpdateText()
        {
            while (true)
            {
                // The 0000 format always gives four characters, e.g. 42 becomes 0, 0, 4, 2, so
                // index 0 is the leftmost digit that FirstDigit edits.
                string[] eachNumbers = options["MatchCode"].Current.ToString("0000").ToCharArray().Select(c => new string(c, 1)).ToArray();

                // Rebuilt every frame, so the red highlight follows numberCursor without any other
                // code touching this text.
                matchCodeText.text = ChangeColor(eachNumbers[0], numberCursor == NumberCursor.FirstDigit)
                    + ChangeColor(eachNumbers[1], numberCursor == NumberCursor.FirstTwoDigit)
                    + ChangeColor(eachNumbers[2], numberCursor == NumberCursor.FirstThreeDigit)
                    + ChangeColor(eachNumbers[3], numberCursor == NumberCursor.FirstFourDigit);

                yield return null;
            }
        }

        string ChangeColor(string number, bool isSelect)
        {
            if(isSelect)
            {
                // ToHtmlStringRGBA gives an eight-digit hex colour, placed after # in a rich-text
                // color tag.
                return $"<color=#{UnityEngine.ColorUtility.ToHtmlStringRGBA(Color.red)}>" + number + "</color>";
            }
            else
            {
                return $"<color=#{UnityEngine.ColorUtility.ToHtmlStringRGBA(Color.white)}>" + number + "</color>";
            }
        }

        /// <summary>
        /// ClockError is raised in OnUpdate and handled by StateMenu; Waiting means nothing is
        /// pending.
        /// </summary>
        enum RequestSateInStateMenu
        {
            Waiting,
            ClockError,
        }
    }
}
