/*
 * Shows and edits the cabinet's coin settings in a test-mode menu. Six option entries, keyed by
 * menu event name, are loaded from CabinetManager.Coin.Data on Start, changed by value input in
 * OnUpdate, and written back and saved in OnSave. The free-play entry gates every other event row,
 * which SomeElementsOnOff enables or greys out. IsOverPrice checks the unsaved values, so
 * OverPriceOnOff can react to edits before they are stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TestModeSkeleton.CabinetDef;
using UnityEngine;
using UnityEngine.UI;
using CoinOptionsDef = TestModeSkeleton.CabinetDef.CoinOptionsDef;

namespace TestModeSkeleton
{
    /// <summary>
    /// コイン設定
    /// </summary>
    public class CoinOptions : TestModeBase
    {
        /// <summary>
        /// EVT名ディクショナリ
        /// </summary>
        Dictionary<string, TestModeValue> options = new Dictionary<string, TestModeValue>()
        {
            { "FreePlay",       new TestModeValue(CoinOptionsDef.FreePlaySetting,       true, TestModeValue.TextColorType.Default, TestModeValue.ToOffOnString) },
            { "CoinSlot",       new TestModeValue(CoinOptionsDef.CoinSlotSetting,       true, TestModeValue.TextColorType.Default, ToCoinSlotString) },
            { "Start",          new TestModeValue(CoinOptionsDef.StartSetting,          true, TestModeValue.TextColorType.Default, ToStartPriceString) },
            { "Continuation",   new TestModeValue(CoinOptionsDef.ContinuationSetting,   true, TestModeValue.TextColorType.Default, ToContinuePriceString) },
            { "DressGacha",     new TestModeValue(CoinOptionsDef.DressGachaSetting,     true, TestModeValue.TextColorType.Default, ToContinuePriceString) },
            { "DressGacha5",    new TestModeValue(CoinOptionsDef.DressGacha5Setting,    true, TestModeValue.TextColorType.Default, ToContinuePriceString) },
        };

        /// <summary>
        /// コインスロットの文字列
        /// </summary>
        static readonly Converter<int, string> ToCoinSlotString =
            n => new string[] {
                "1 COIN 1 CREDIT",
                "1 COIN 2 CREDITS",
                "1 COIN 3 CREDITS",
                "2 COINS 1 CREDIT",
                "2 COINS 3 CREDITS",
                "3 COINS 1 CREDIT",
                "4 COINS 1 CREDIT",
                "5 COINS 1 CREDIT",
                "6 COINS 1 CREDIT",
                "7 COINS 1 CREDIT",
                "8 COINS 1 CREDIT",
                "9 COINS 1 CREDIT",
                "10 COINS 1 CREDIT",
            }.ElementAtOrDefault(n) ?? n.ToString();

        /// <summary>
        /// プレー料金の文字列
        /// </summary>
        static readonly Converter<int, string> ToStartPriceString =
            n => new string[] {
                "1 CREDIT <l>TO START</l>",
                "2 CREDITS <l>TO START</l>",
                "3 CREDITS <l>TO START</l>",
                "4 CREDITS <l>TO START</l>",
                "5 CREDITS <l>TO START</l>",
                "6 CREDITS <l>TO START</l>",
                "7 CREDITS <l>TO START</l>",
                "8 CREDITS <l>TO START</l>",
                "9 CREDITS <l>TO START</l>",
                "10 CREDITS <l>TO START</l>",
            }.ElementAtOrDefault(n) ?? n.ToString();

        /// <summary>
        /// コンテニュー料金の文字列
        /// </summary>
        static readonly Converter<int, string> ToContinuePriceString =
            n => new string[] {
                "1 CREDIT <l>TO CONTINUE</l>",
                "2 CREDITS <l>TO CONTINUE</l>",
                "3 CREDITS <l>TO CONTINUE</l>",
                "4 CREDITS <l>TO CONTINUE</l>",
                "5 CREDITS <l>TO CONTINUE</l>",
                "6 CREDITS <l>TO CONTINUE</l>",
                "7 CREDITS <l>TO CONTINUE</l>",
                "8 CREDITS <l>TO CONTINUE</l>",
                "9 CREDITS <l>TO CONTINUE</l>",
                "10 CREDITS <l>TO CONTINUE</l>",
            }.ElementAtOrDefault(n) ?? n.ToString();

        [SerializeField, Tooltip("フリープレー設定")]
        private Text freePlayText;

        [SerializeField, Tooltip("コインスロット")]
        private Text coinSlotText;

        [SerializeField, Tooltip("プレー料金")]
        private Text startText;

        [SerializeField, Tooltip("コンテニュー料金")]
        private Text continueText;

        [SerializeField, Tooltip("衣装ガチャ料金")]
        private Text dressGachaText;

        [SerializeField, Tooltip("5連衣装ガチャ料金")]
        private Text dressGacha5Text;

        protected override string TitleName { get => "<l>COIN OPTIONS</l>"; }

        /// <summary>
        /// Binds each option to its Text and seeds it with the saved value. The gating and
        /// over-price checks run only after all values are set, so they see the loaded free-play
        /// state. The main coroutine starts last.
        /// </summary>
        private void Start()
        {
            options["FreePlay"].Set((int)CabinetManager.Coin.Data.FreePlay, freePlayText, null, null);
            options["CoinSlot"].Set((int)CabinetManager.Coin.Data.CoinSlot, coinSlotText, null, null);
            options["Start"].Set((int)CabinetManager.Coin.Data.Start, startText, null, null);
            options["Continuation"].Set((int)CabinetManager.Coin.Data.Continuation, continueText, null, null);
            options["DressGacha"].Set((int)CabinetManager.Coin.Data.DressGacha, dressGachaText, null, null);
            options["DressGacha5"].Set((int)CabinetManager.Coin.Data.DressGacha5, dressGacha5Text, null, null);

            SomeElementsOnOff();
            OverPriceOnOff();

            StartOrResumeMainCoroutine();
        }

        protected override void OnUpdate(TestModeMenuElement element)
        {
            // Rows without an option entry are ignored here.
            if (options.ContainsKey(element.Event))
            {
                // Free play changes only on the trigger checks, and its change re-gates the other
                // rows. The direction is taken from IsAddValue, so a subtract input passes false.
                if ((TestModeInput.Instance.IsAddValueTrigger() || TestModeInput.Instance.IsSubValueTrigger()) && element.Event == "FreePlay")
                {
                    options[element.Event].Change(TestModeInput.Instance.IsAddValue());
                    SomeElementsOnOff();
                }
                else if (TestModeInput.Instance.IsAddValue() || TestModeInput.Instance.IsSubValue())
                {
                    // Other options respond to the IsAddValue and IsSubValue checks. The free-play
                    // row is excluded so that it does not change through this branch.
                    if (element.Event != "FreePlay")
                    {
                        options[element.Event].Change(TestModeInput.Instance.IsAddValue());
                    }
                }

                // Runs on every update of an option row, whether or not a value changed.
                OverPriceOnOff();
            }
        }

        protected override void OnChangeMenuOn(TestModeMenuElement element)
        {
            switch (element.Event)
            {
                // こっちを選択しているときはSelectChangeのヘルプを表示
                case "FreePlay":
                case "CoinSlot":
                case "Start":
                case "Continuation":
                case "DressGacha":
                case "DressGacha5":
                    help.Set(TestModeHelp.HelpType.SelectChange, false);
                    break;

                // これはSelectExecuteのヘルプを表示(既定の挙動)
                default:
                    help.Set(TestModeHelp.HelpType.SelectExecute, false);
                    break;
            }
        }

        protected override void OnFactorySettings(TestModeMenuElement element)
        {
            // Restores each option's default, then re-applies the free-play gating, since the
            // default may switch free play.
            options.Values.ToList().ForEach(v => v.ToDefault());
            SomeElementsOnOff();
        }

        protected override void OnSave()
        {
            // Casts the stored indices back to their enum types before saving. NotifyToAvs is
            // called only after Save, with the current clock time and the updated data.
            CabinetManager.Coin.Data.FreePlay = (CoinOptionsDef.FreePlay)options["FreePlay"].Current;
            CabinetManager.Coin.Data.CoinSlot = (CoinOptionsDef.CoinSlot)options["CoinSlot"].Current;
            CabinetManager.Coin.Data.Start = (CoinOptionsDef.Start)options["Start"].Current;
            CabinetManager.Coin.Data.Continuation = (CoinOptionsDef.Continuation)options["Continuation"].Current;
            CabinetManager.Coin.Data.DressGacha = (CoinOptionsDef.DressGacha)options["DressGacha"].Current;
            CabinetManager.Coin.Data.DressGacha5 = (CoinOptionsDef.DressGacha5)options["DressGacha5"].Current;
            CabinetManager.Coin.Save();
            CabinetManager.VirtualCoin.NotifyToAvs(CabinetManager.Clock.GetTime(), CabinetManager.Coin.Data);
        }

        protected override bool IsModification()
        {
            // True when any option reports IsModification.
            return options.Values.Any(v => v.IsModification);
        }

        protected override bool IsOverPrice()
        {
            // Builds a throwaway SaveData from the current, possibly unsaved values, so the price
            // check reflects pending edits without touching CabinetManager.Coin.Data.
            var data = new CoinSettings.SaveData()
            {
                FreePlay = (CoinOptionsDef.FreePlay)options["FreePlay"].Current,
                CoinSlot = (CoinOptionsDef.CoinSlot)options["CoinSlot"].Current,
                Start = (CoinOptionsDef.Start)options["Start"].Current,
                Continuation = (CoinOptionsDef.Continuation)options["Continuation"].Current,
                DressGacha = (CoinOptionsDef.DressGacha)options["DressGacha"].Current,
                DressGacha5 = (CoinOptionsDef.DressGacha5)options["DressGacha5"].Current
            };
            return GameContentsInfo.IsOverPrice_Coin(data);
        }

        private void SomeElementsOnOff()
        {
            // フリープレーがONの時はほかの要素を指定できないように
            var isActive = options["FreePlay"].CurrentString == "OFF";
            // Depends on the free-play label being exactly "OFF". Any other text marks every
            // Event-mode row except free play as UnSelctable, and "OFF" returns them to Default.
            menuElements.FindAll(e => e.Mode == TestModeMenuElement.EventMode.Event && e.Event != "FreePlay").
                ForEach(e => e.State = isActive ?
                    TestModeMenuElement.TextState.Default :
                    TestModeMenuElement.TextState.UnSelctable);
        }
    }
}
