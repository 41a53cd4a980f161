/*
 * Shows and edits the cabinet's game-mode and test-mode language settings. Start loads both stored
 * values from CabinetManager.Lang.Data into TestModeValue entries bound to their Text fields. The
 * base class then calls OnUpdate for the selected menu element to step a value. OnSave casts the
 * chosen values back to their enums and saves them. Because the game-mode element is made
 * unselectable, only the test-mode language can be changed from the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static TestModeSkeleton.CabinetDef.LanguageOptionsDef;

namespace TestModeSkeleton
{
    public class LanguageOptions : TestModeBase
    {
        [Tooltip("ゲームモード設定")]
        [SerializeField]
        private Text gameModeText;

        [Tooltip("テストモード設定")]
        [SerializeField]
        private Text testModeText;

        protected override string TitleName => "<l>LANGUAGE OPTIONS</l>";
        /// <summary>Key:メニューエレメントのイベント名 Value:テストモードの値</summary>
        private Dictionary<string, TestModeValue> options = new Dictionary<string, TestModeValue> { { nameof(GameMode), new TestModeValue(GameModeSetting, true, TestModeValue.TextColorType.Default, ToGameModeString) }, { nameof(TestMode), new TestModeValue(TestModeSetting, true, TestModeValue.TextColorType.Default, ToTestModeString) } };
        private void Start()
        {
            // The options keys come from nameof and must equal the menu elements' Event names,
            // because OnUpdate and OnSave look entries up by those names. The loaded enum is
            // passed as its integer value, and OnSave casts Current back, so the value survives
            // the round trip.
            options[nameof(GameMode)].Set((int)CabinetManager.Lang.Data.GameModeLanguage, gameModeText);
            options[nameof(TestMode)].Set((int)CabinetManager.Lang.Data.TestModeLanguage, testModeText);

            //ゲームモードはDisableの為、選択不可にして表示を暗く
            menuElements.FindAll(e => e.Event == nameof(GameMode)).ForEach(e => e.State = TestModeMenuElement.TextState.UnSelctable);
            StartOrResumeMainCoroutine();
        }

        protected override void OnUpdate(TestModeMenuElement element)
        {
            // Change receives the add-trigger state, so if both triggers fire in the same frame
            // the value steps as an add. Elements with no entry in options, such as plain execute
            // items, are ignored.
            if (SingletonBehaviour<TestModeInput>.Instance.IsAddValueTrigger() || SingletonBehaviour<TestModeInput>.Instance.IsSubValueTrigger())
            {
                if(options.ContainsKey(element.Event))
                    options[element.Event].Change(SingletonBehaviour<TestModeInput>.Instance.IsAddValueTrigger());
            }
        }

        protected override void OnChangeMenuOn(TestModeMenuElement element)
        {
            switch (element.Event)
            {
                case nameof(GameMode):
                case nameof(TestMode):
                    help.Set(TestModeHelp.HelpType.SelectChange, false);
                    break;
                default:
                    help.Set(TestModeHelp.HelpType.SelectExecute, false);
                    break;
            }
        }

        protected override void OnFactorySettings(TestModeMenuElement element)
        {
            options.Values.ToList().ForEach(v => v.ToDefault());
        }

        protected override void OnSave()
        {
            CabinetManager.Lang.Data.GameModeLanguage = (GameMode)options[nameof(GameMode)].Current;
            CabinetManager.Lang.Data.TestModeLanguage = (TestMode)options[nameof(TestMode)].Current;
            CabinetManager.Lang.Save();
        }

        protected override bool IsModification()
        {
            return options.Values.Any(v => v.IsModification);
        }

        private static readonly Converter<int, string> ToGameModeString = (n) =>
        {
            var table = new string[] { "日本語", "ENGLISH", "한국어", "中文(繁體)", "中文(简体)" };
            // ElementAtOrDefault yields null for any index outside the table, including negative
            // ones, so an unknown value such as 7 is shown as "7" instead of throwing.
            return table.ElementAtOrDefault(n) ?? n.ToString();
        };

        private static readonly Converter<int, string> ToTestModeString = (n) =>
        {
            var table = new string[] { "日本語", "ENGLISH" };
            return table.ElementAtOrDefault(n) ?? n.ToString();
        };
    }
}
