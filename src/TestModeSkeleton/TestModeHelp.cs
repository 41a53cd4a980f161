using CYNEBEX;
using System.Collections.Generic;
using TestModeSkeleton.TestModeExtensions;
using UnityEngine;
using UnityEngine.UI;
using static TestModeSkeleton.TestModeKeyPad;

namespace TestModeSkeleton
{
    /// <summary>
    /// Drives the operator help display. Each HelpType maps to one keypad enable pattern and one
    /// set of help lines. Both are always applied together through Set.
    /// </summary>
    public class TestModeHelp : MonoBehaviour
    {
        /// <summary>
        /// Every member needs an entry in the dictionary below, or Set throws KeyNotFoundException
        /// for it. Default must stay first: as value 0 it is what the current field holds before
        /// any Set call.
        /// </summary>
        public enum HelpType
        {
            /// <summary>
            /// This is the starting value of current. Calling Set(HelpType.Default) before any
            /// other Set therefore does nothing unless isForcedApply is true.
            /// </summary>
            Default,
            None,
            SelectExecute,              //U/D SELECT ITEM, OK EXECUTE, TEST SELECT ITEM, SERVICE EXECUTE
            SelectExit,                 //U/D SELECT ITEM, OK EXIT, TEST SELECT ITEM, SERVICE EXIT
            SpecialOperationExit,       //L+R EXIT, 長押し TEST + SERVICE EXIT
            Exit,                       //OK EXIT, SERVICE EXIT
            Abort,                      //OK ABORT, SERVICE ABORT
            Select,                     //U/D SELECT ITEM, TEST SELECT ITEM
            SelectChange,               //U/D SELECT ITEM, L/R CHANGE VALUE, TEST SELECT ITEM, SERVICE CHANGE VALUE
            SelectChangeExecute,        //U/D SELECT ITEM, L/R CHANGE VALUE, OK EXECUTE, TEST SELECT ITEM, SERVICE EXECUTE
            SelectChangeExit,           //U/D SELECT ITEM, L/R CHANGE VALUE, OK EXIT, TEST SELECT ITEM, SERVICE EXIT
            ChangeExit,                 //L/R CHANGE VALUE, OK EXIT, TEST CHANGE VALUE, SERVICE EXIT
            InputCheck,                 //OK EXIT, 長押し TEST + SERVICE EXIT
            /// <summary>
            /// The only non-empty type here with PatternFlags.None, so no keypad button is enabled
            /// while it is shown.
            /// </summary>
            TouchPanelCheck,            //SERVICE EXIT
            ShopNameSetting,            //U/D SELECT ITEM, L/R SELECT ITEM, OK EXECUTE, TEST SELECT ITEM, SERVICE EXECUTE
            BookKeeping,                //L/R PREV/NEXT PAGE, L+R SUBMENU, OK EXIT, TEST NEXT PAGE, 長押し TEST + SERVICE SUBMENU, SERVICE EXIT
            NumberChange,               //U/D CHANGE VALUE, L/R SELECT ITEM, SERVICE CHANGE VALUE, TEST SELECT ITEM
            ClockChange,                //U/D SELECT ITEM, L/R CHANGE CLOCK, TEST CHANGE CLOCK
            ClockSetTime,               //U/D CHANGE VALUE, L/R SELECT ITEM, SERVICE CHANGE VALUE, TEST SELECT ITEM
            TimeChange,                 //U/D SELECT ITEM, L/R CHANGE TIME, TEST CHANGE TIME
            YesOrNo,                    //L/R SELECT ITEM, OK EXECUTE, TEST SELECT ITEM, SERVICE EXECUTE
            ChangePassWord,             //L+R CHANGEPASSWORD, OK EXIT, 長押し TEST + SERVICE CHANGEPASSWORD, SERVICE EXIT
            ChangePassWordExit,         //OK EXIT, SERVICE EXIT
            IncomeLog,                  //L/R PREV/NEXT PAGE, OK EXIT, TEST NEXT PAGE, SERVICE EXIT
            PlayersLog,                 //OK EXIT, SERVICE EXIT
            Calibration,                //L+R CALIBRATION, 長押し TEST + SERVICE CALIBRATION, OK EXIT, SERVICE EXIT
            CalibrationStep1or2,        //OK NEXT, SERVICE NEXT, L+R ABORT, 長押し TEST + SERVICE ABORT
            CalibrationStep3,           //L/R CHANGE VALUE, TEST CHANGE VALUE, OK NEXT, SERVICE NEXT, L+R ABORT, 長押し TEST + SERVICE ABORT
            /// <summary>
            /// Same text as InputCheck, but with PatternFlags.None instead of O, so the keypad is
            /// disabled.
            /// </summary>
            InputCheckExit,             //OK EXIT, 長押し TEST + SERVICE EXIT
            IOCount,                    //SERVICE EXIT, OK EXIT, 長押し TEST + SERVICE CLEAR DATA, L+R CLEAR DATA
        }

        /// <summary>
        /// An ordered list of help lines. Out-of-range reads return an empty string instead of
        /// throwing, so one type can fill fewer slots than there are Text components.
        /// </summary>
        private class Strings
        {
            /// <summary>要素指定により返すテキスト</summary>
            private List<string> textList = new List<string>();

            /// <summary>コンストラクター</summary>
            /// <param name="texts">操作説明テキスト</param>
            public Strings(params string[] texts)
            {
                // Passing no arguments gives an empty list, as used by Default and None, so every
                // slot reads as empty.
                foreach (string text in texts) textList.Add(text);
            }

            /// <summary>要素指定により返すテキスト</summary>
            public string this[int index]
            {
                // This range check blanks the unused slots. With 4 Text slots and Exit's 2
                // strings, slots 2 and 3 get "" and clear the previous type's text.
                get
                    //指定した要素番号が「0 > || >= 数」の場合は、
                    //空のテキストを返す。
                    => index < 0 || index >= textList.Count ? "" : this.textList[index];
            }
        }

        #region 変数

        /// <summary>枠持ちテキストデータ</summary>
        private static readonly string U_ = "<color=cyan>";
        /// <summary>
        /// U_ and _U wrap a line in a cyan rich-text colour tag. Lines built without them, such as
        /// the HoldTest, Service, Test and some L+R lines, keep the Text component's own colour.
        /// </summary>
        private static readonly string _U = "</color>";

        /// <summary>ChangePassWordテキストデータ</summary>
        private static readonly string HoldTest_Service_ChangePassWord = "<l>HOLD DOWN TEST + SERVICE BUTTON = CHANGEPASSWORD</l>";

        /// <summary>Exitテキストデータ</summary>
        private static readonly string HoldTest_Service_Exit = "<l>HOLD DOWN TEST + SERVICE BUTTON = EXIT</l>";

        /// <summary>Submenuテキストデータ</summary>
        private static readonly string HoldTest_Service_Submenu = "<l>HOLD DOWN TEST + SERVICE BUTTON = SUBMENU</l>";

        /// <summary>Calibrationテキストデータ</summary>
        private static readonly string HoldTest_Service_Calibration = "<l>HOLD DOWN TEST + SERVICE BUTTON = CALIBRATION</l>";

        /// <summary>Abortテキストデータ</summary>
        private static readonly string HoldTest_Service_Abort = "<l>HOLD DOWN TEST + SERVICE BUTTON = ABORT</l>";

        /// <summary>ClearDataテキストデータ</summary>
        private static readonly string HoldTest_Service_ClearData = "<l>HOLD DOWN TEST + SERVICE BUTTON = CLEAR DATA</l>";

        /// <summary>Abortテキストデータ</summary>
        private static readonly string Service_Abort = "<l>SERVICE BUTTON = ABORT</l>";

        /// <summary>ChangeValueテキストデータ</summary>
        private static readonly string Service_ChangeValue = "<l>SERVICE BUTTON = CHANGE VALUE</l>";

        /// <summary>Executeテキストデータ</summary>
        private static readonly string Service_Execute = "<l>SERVICE BUTTON = EXECUTE</l>";

        /// <summary>Exitテキストデータ</summary>
        private static readonly string Service_Exit = "<l>SERVICE BUTTON = EXIT</l>";

        /// <summary>Nextテキストデータ</summary>
        private static readonly string Service_Next = "<l>SERVICE BUTTON = NEXT</l>";

        /// <summary>ChangeClockテキストデータ</summary>
        private static readonly string Test_ChangeClock = "<l>TEST BUTTON = CHANGE CLOCK</l>";

        /// <summary>ChangeTimeテキストデータ</summary>
        private static readonly string Test_ChangeTime = "<l>TEST BUTTON = CHANGE TIME</l>";

        /// <summary>値を       変更テキストデータ</summary>
        private static readonly string Test_ChangeValue = "<l>TEST BUTTON = CHANGE VALUE</l>";

        /// <summary>NextPageテキストデータ</summary>
        private static readonly string Test_NextPage = "<l>TEST BUTTON = NEXT PAGE</l>";

        /// <summary>項目の選択テキストデータ</summary>
        private static readonly string Test_SelectItem = "<l>TEST BUTTON = SELECT ITEM</l>";

        /// <summary>ChangePassWordテキストデータ</summary>
        private static readonly string L_Plus_R_ChangePassWord = U_ + "<l>L+R BUTTON = CHANGEPASSWORD</l>" + _U;

        /// <summary>Exitテキストデータ</summary>
        private static readonly string L_Plus_R_Exit = U_ + "<l>L+R BUTTON = EXIT</l>" + _U;

        /// <summary>Submenuテキストデータ</summary>
        private static readonly string L_Plus_R_Submenu = U_ + "<l>L+R BUTTON = SUBMENU</l>" + _U;

        /// <summary>Calibrationテキストデータ</summary>
        private static readonly string L_Plus_R_Calibration = "<l>L+R BUTTON = CALIBRATION</l>";

        /// <summary>Abortテキストデータ</summary>
        private static readonly string L_Plus_R_Abort = "<l>L+R BUTTON = ABORT</l>";

        /// <summary>ClearDataテキストデータ</summary>
        private static readonly string L_Plus_R_ClearData = "<l>L+R BUTTON = CLEAR DATA</l>";

        /// <summary>ChangeClockテキストデータ</summary>
        private static readonly string LR_ChangeClock = U_ + "<l>L/R BUTTON = CHANGE CLOCK</l>" + _U;

        /// <summary>ChangeTimeテキストデータ</summary>
        private static readonly string LR_ChangeTime = U_ + "<l>L/R BUTTON = CHANGE TIME</l>" + _U;

        /// <summary>値を       変更テキストデータ</summary>
        private static readonly string LR_ChangeValue = U_ + "<l>L/R BUTTON = CHANGE VALUE</l>" + _U;

        /// <summary>前ページ/次ページテキストデータ</summary>
        private static readonly string LR_PrevNextPage = U_ + "<l>L/R BUTTON = PREV/NEXT PAGE</l>" + _U;

        /// <summary>項目の選択テキストデータ</summary>
        private static readonly string LR_SelectItem = U_ + "<l>L/R BUTTON = SELECT ITEM</l>" + _U;

        /// <summary>値を       変更テキストデータ</summary>
        private static readonly string UD_ChangeValue = U_ + "<l>U/D BUTTON = CHANGE VALUE</l>" + _U;

        /// <summary>項目の選択テキストデータ</summary>
        private static readonly string UD_SelectItem = U_ + "<l>U/D BUTTON = SELECT ITEM</l>" + _U;

        /// <summary>Abortテキストデータ</summary>
        private static readonly string OK_Abort = U_ + "<l>OK BUTTON = ABORT</l>" + _U;

        /// <summary>Executeテキストデータ</summary>
        private static readonly string OK_Execute = U_ + "<l>OK BUTTON = EXECUTE</l>" + _U;

        /// <summary>Exitテキストデータ</summary>
        private static readonly string OK_Exit = U_ + "<l>OK BUTTON = EXIT</l>" + _U;

        /// <summary>Nextテキストデータ</summary>
        private static readonly string OK_Next = "<l>OK BUTTON = NEXT</l>";


        /// <summary>指定したHelp文を保持するDictionary</summary>
        private Dictionary<HelpType, (PatternFlags keyPad, Strings helpTexts)> dictionary = new Dictionary<HelpType, (PatternFlags keyPad, Strings helpTexts)>
        {
            //Default
            // none
            [HelpType.Default] = (PatternFlags.None, new Strings()),
            //None
            // none
            [HelpType.None] = (PatternFlags.None, new Strings()),
            //SelectExecute
            // U/D SELECT ITEM, OK EXECUTE, TEST SELECT ITEM, SERVICE EXECUTE
            [HelpType.SelectExecute] = (PatternFlags.UDO, new Strings(UD_SelectItem, OK_Execute, Test_SelectItem, Service_Execute)),
            //SelectExit
            // U/D SELECT ITEM, OK EXIT, TEST SELECT ITEM, SERVICE EXIT
            [HelpType.SelectExit] = (PatternFlags.UDO, new Strings(UD_SelectItem, OK_Exit, Test_SelectItem, Service_Exit)),
            //SpecialOperationExit
            // L+R EXIT, 長押し TEST + SERVICE EXIT
            [HelpType.SpecialOperationExit] = (PatternFlags.LRO, new Strings(L_Plus_R_Exit, HoldTest_Service_Exit)),
            //Exit
            // OK EXIT, SERVICE EXIT
            [HelpType.Exit] = (PatternFlags.O, new Strings(OK_Exit, Service_Exit)),
            //Abort
            // OK ABORT, SERVICE ABORT
            [HelpType.Abort] = (PatternFlags.O, new Strings(OK_Abort, Service_Abort)),
            //Select
            // U/D SELECT ITEM, TEST SELECT ITEM
            [HelpType.Select] = (PatternFlags.UD, new Strings(UD_SelectItem, Test_SelectItem)),
            //SelectChange
            // U/D SELECT ITEM, L/R CHANGE VALUE, TEST SELECT ITEM, SERVICE CHANGE VALUE
            [HelpType.SelectChange] = (PatternFlags.UDLR, new Strings(UD_SelectItem, LR_ChangeValue, Test_SelectItem, Service_ChangeValue)),
            //SelectChangeExit
            // U/D SELECT ITEM, L/R CHANGE VALUE, OK EXIT, TEST SELECT ITEM, SERVICE EXIT
            [HelpType.SelectChangeExit] = (PatternFlags.UDLRO, new Strings(UD_SelectItem, LR_ChangeValue, OK_Exit, Test_SelectItem, Service_Exit)),
            //SelectChangeExecute
            // U/D SELECT ITEM, L/R CHANGE VALUE, OK EXECUTE, TEST SELECT ITEM, SERVICE EXECUTE
            [HelpType.SelectChangeExecute] = (PatternFlags.UDLRO, new Strings(UD_SelectItem, LR_ChangeValue, OK_Execute, Test_SelectItem, Service_Execute)),
            //ChangeExit
            // L/R CHANGE VALUE, OK EXIT, TEST CHANGE VALUE, SERVICE EXIT
            [HelpType.ChangeExit] = (PatternFlags.LRO, new Strings(LR_ChangeValue, OK_Exit, Test_ChangeValue, Service_Exit)),
            //InputCheck
            // OK EXIT, 長押し TEST + SERVICE EXIT
            [HelpType.InputCheck] = (PatternFlags.O, new Strings(OK_Exit, HoldTest_Service_Exit)),
            //TouchPanelCheck
            // SERVICE EXIT
            [HelpType.TouchPanelCheck] = (PatternFlags.None, new Strings(Service_Exit)),
            //ShopNameSetting
            // U/D SELECT ITEM, L/R SELECT ITEM, OK EXECUTE, TEST SELECT ITEM, SERVICE EXECUTE
            [HelpType.ShopNameSetting] = (PatternFlags.UDLRO, new Strings(UD_SelectItem, LR_SelectItem, OK_Execute, Test_SelectItem, Service_Execute)),
            //BookKeeping
            // L/R PREV/NEXT PAGE, L+R SUBMENU, OK EXIT, TEST NEXT PAGE, 長押し TEST + SERVICE SUBMENU, SERVICE EXIT
            [HelpType.BookKeeping] = (PatternFlags.LRO, new Strings(LR_PrevNextPage, L_Plus_R_Submenu, OK_Exit, Test_NextPage, HoldTest_Service_Submenu, Service_Exit)),
            //NumberChange
            // U/D CHANGE VALUE, L/R SELECT ITEM, SERVICE CHANGE VALUE, TEST SELECT ITEM
            [HelpType.NumberChange] = (PatternFlags.UDLR, new Strings(UD_ChangeValue, LR_SelectItem, Service_ChangeValue, Test_SelectItem)),
            //ClockChange
            // U/D SELECT ITEM, L/R CHANGE CLOCK, TEST CHANGE CLOCK
            [HelpType.ClockChange] = (PatternFlags.UDLR, new Strings(UD_SelectItem, LR_ChangeClock, Test_ChangeClock)),
            //ClockSetTime
            // U/D CHANGE VALUE, L/R SELECT ITEM, SERVICE CHANGE VALUE, TEST SELECT ITEM
            [HelpType.ClockSetTime] = (PatternFlags.UDLR, new Strings(UD_ChangeValue, LR_SelectItem, Service_ChangeValue, Test_SelectItem)),
            //TimeChange
            // U/D SELECT ITEM, L/R CHANGE TIME, TEST CHANGE TIME
            [HelpType.TimeChange] = (PatternFlags.UDLR, new Strings(UD_SelectItem, LR_ChangeTime, Test_ChangeTime)),
            //YesOrNo
            // L/R SELECT ITEM, OK EXECUTE, TEST SELECT ITEM, SERVICE EXECUTE
            [HelpType.YesOrNo] = (PatternFlags.LRO, new Strings(LR_SelectItem, OK_Execute, Test_SelectItem, Service_Execute)),
            //ChangePassWord
            // L+R CHANGEPASSWORD, OK EXIT, 長押し TEST + SERVICE CHANGEPASSWORD, SERVICE EXIT
            [HelpType.ChangePassWord] = (PatternFlags.LROT, new Strings(L_Plus_R_ChangePassWord, OK_Exit, HoldTest_Service_ChangePassWord, Service_Exit)),
            //ChangePassWordExit
            // OK EXIT, SERVICE EXIT
            [HelpType.ChangePassWordExit] = (PatternFlags.OT, new Strings(OK_Exit, Service_Exit)),
            //IncomeLog
            // L/R PREV/NEXT PAGE, OK EXIT, TEST NEXT PAGE, SERVICE EXIT
            [HelpType.IncomeLog] = (PatternFlags.LRO, new Strings(LR_PrevNextPage, OK_Exit, Test_NextPage, Service_Exit)),
            //PlayersLog
            // OK EXIT, SERVICE EXIT
            [HelpType.PlayersLog] = (PatternFlags.OT, new Strings(OK_Exit, Service_Exit)),
            //Calibration
            // L+R CALIBRATION, 長押し TEST + SERVICE CALIBRATION, OK EXIT, SERVICE EXIT
            [HelpType.Calibration] = (PatternFlags.LRO, new Strings(L_Plus_R_Calibration, HoldTest_Service_Calibration, OK_Exit, Service_Exit)),
            //CalibrationStep1or2
            // OK NEXT, SERVICE NEXT, L+R ABORT, 長押し TEST + SERVICE ABORT
            [HelpType.CalibrationStep1or2] = (PatternFlags.LRO, new Strings(OK_Next, Service_Next, L_Plus_R_Abort, HoldTest_Service_Abort)),
            //CalibrationStep3
            // L/R CHANGE VALUE, TEST CHANGE VALUE, OK NEXT, SERVICE NEXT, L+R ABORT, 長押し TEST + SERVICE ABORT
            [HelpType.CalibrationStep3] = (PatternFlags.LRO, new Strings(LR_ChangeValue, Test_ChangeValue, OK_Next, Service_Next, L_Plus_R_Abort, HoldTest_Service_Abort)),
            //InputCheckExit
            // OK EXIT, 長押し TEST + SERVICE EXIT
            [HelpType.InputCheckExit] = (PatternFlags.None, new Strings(OK_Exit, HoldTest_Service_Exit)),
            //IOCount
            // SERVICE EXIT, OK EXIT, 長押し TEST + SERVICE CLEAR DATA, L+R CLEAR DATA
            [HelpType.IOCount] = (PatternFlags.LRO, new Strings(Service_Exit, OK_Exit, HoldTest_Service_ClearData, L_Plus_R_ClearData)),
        };

        /// <summary>操作説明テキストおよびキーパッドに適応可能な操作パターンを保持するStack</summary>
        private Stack<HelpType> stack = new Stack<HelpType>();

        /// <summary>
        /// One Text per help line, filled in list order. A type with more strings than there are
        /// entries here has its extra strings left out.
        /// </summary>
        [Tooltip("操作説明テキスト")][SerializeField] private List<Text> helpTexts;
        /// <summary>
        /// Set calls SetEnablePattern on this every time it applies, so it must be assigned in the
        /// inspector.
        /// </summary>
        [Tooltip("キーパッド")][SerializeField] private TestModeKeyPad keyPad;

        /// <summary>現在指定しているHelp表示のタイプ</summary>
        private HelpType current;

        /// <summary>セーブしたHelp情報</summary>
        private HelpType? saving;
        #endregion

        #region カスタムメソッド
        /// <summary>任意の文字列を指定する</summary>
        public void Set(HelpType type, bool isForcedApply = false)
        {
            //指定したタイプが現在設定済みのタイプでなければ処理を行う。
            //または、強制適応の場合も同様に処理を行う。
            if (this.current != type || isForcedApply)
            {
                // current is updated before the lookup and before the keypad and texts change.
                // Later calls compare against it to skip a type that is already applied.
                this.current = type;

                // Indexer lookup: a HelpType with no dictionary entry throws here.
                var target = this.dictionary[type];

                //該当タイプのKeyPadパターンを設定
                this.keyPad.SetEnablePattern(target.keyPad);

                //該当タイプのヘルプ文章を設定
                for (int i = 0; i < this.helpTexts.Count; i++)
                    this.helpTexts[i].SetLocalizedText(target.helpTexts[i]);
            }
        }

        /// <summary>現在のタイプを記録し、記録したタイプに変更する</summary>
        public void SaveAndSet(HelpType type)
        {
            //Log記録 上書きがあるかどうか
            if (this.saving != null)
                CYNEBEX.Logger.Log($"セーブ中の値を上書きします。{this.saving} -> {this.current}");
            // Saves the type shown before the switch, not the new one. There is only one save
            // slot, so a second SaveAndSet without SetFromSave replaces the earlier saved value;
            // the log line above records that.
            this.saving = this.current;
            // Not forced, so if type equals current, nothing is reapplied, but the save above
            // still happens.
            Set(type);
        }

        /// <summary>記録したタイプに変更する</summary>
        public void SetFromSave()
        {
            // Does nothing when nothing is saved, including a second SetFromSave after the first
            // one.
            if (this.saving != null)
            {
                // Not forced: if current already equals the saved type, the keypad and texts are
                // not reapplied.
                Set((HelpType)this.saving);
                // Clearing afterwards means the saved type is restored at most once, and the next
                // SaveAndSet will not log an overwrite.
                this.saving = null;
            }
        }

        /// <summary>CallをするタイミングでスタックにTypeを積む</summary>
        public void Call()
        {
            // Pushes the type shown now, before the submenu switches away. The caller sets the
            // submenu's type with Set after Call. Calls nest: each Call needs one Return.
            this.stack.Push(this.current);
        }
        /// <summary>ReturnをするタイミングでスタックからTypeを戻す</summary>
        public void Return()
        {
            // An empty stack makes Return do nothing, so extra Returns are harmless and the
            // current type stays.
            if (this.stack.Count > 0)
            {
                //上書き適応
                Set(this.stack.Pop(), true);
            }
        }


        #endregion
    }
}
