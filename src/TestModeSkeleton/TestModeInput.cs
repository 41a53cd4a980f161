/*
 * Merges three input sources into one Key enum: the on-screen TestModeKeyPad, the Unity keyboard,
 * and UJKIO cabinet switches. It answers press, trigger, release and auto-repeat queries for each
 * key. A coroutine started from Start runs once per frame: it advances the keypad's bit history,
 * then accumulates per-key hold time in pressSec and repeatSec, which IsRepeat and the timing
 * getters read. Menu screens call the Is... helpers, which combine those primitive checks into
 * shared operations, and SwitchingOperation lets one key alternate between adding and subtracting.
 * The last methods forward card reader, coin blocker, coin counter and card reads to UJKIO.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using CYNEBEX;
using AvsTypes = CYNEBEX.AvsTypes;

namespace TestModeSkeleton
{
    /// <summary>
    /// テストモード用の入力処理
    /// </summary>
    public class TestModeInput : SingletonBehaviour<TestModeInput>
    {
        /// <summary>
        /// Values are used directly as indices into pressSec and repeatSec, and the Start loop
        /// casts 0..length-1 back to Key, so members must stay contiguous from zero with no
        /// explicit values.
        /// </summary>
        public enum Key
        {
            Up,
            Down,
            Left,
            Right,
            Enter,
            Test,
            Service,
            Coin,
            Tenkey0,
            Tenkey1,
            Tenkey2,
            Tenkey3,
            Tenkey4,
            Tenkey5,
            Tenkey6,
            Tenkey7,
            Tenkey8,
            Tenkey9,
            Tenkey00,
            TenkeyClear,
        }

        /// <summary>
        /// Lets a single key alternate between increasing and decreasing: each release of the key
        /// flips the mode, and IsAdd or IsSub reports the key's repeat only in the matching mode.
        /// Example: hold Right to add with repeat, let go (mode becomes Sub), hold Right again to
        /// subtract.
        /// </summary>
        public class SwitchingOperation
        {
            enum State
            {
                Add,
                Sub,
            }
            private State state;
            private Key targetKey;

            public SwitchingOperation(Key key)
            {
                targetKey = key;
                Reset();
            }

            /// <summary>
            /// Puts the mode back to Add, so the next hold increases again no matter how many
            /// releases came before.
            /// </summary>
            public void Reset()
            {
                state = State.Add;
            }

            /// <summary>
            /// Call once per frame before IsAdd or IsSub: IsRelease is true only on the release
            /// frame, so a skipped call leaves the mode unflipped.
            /// </summary>
            public void Update()
            {
                if (SingletonBehaviour<TestModeInput>.Instance.IsRelease(targetKey))
                {
                    state = state == State.Add ? State.Sub : State.Add;
                }
            }

            public bool IsAdd()
            {
                // Built on IsRepeat, so it fires on the press frame and then about once per repeat
                // interval while the key is held.
                return state == State.Add && SingletonBehaviour<TestModeInput>.Instance.IsRepeat(targetKey);
            }

            public bool IsSub()
            {
                return state == State.Sub && SingletonBehaviour<TestModeInput>.Instance.IsRepeat(targetKey);
            }
        }

        #region フィールド

        /// <summary>
        /// Keep repeatDelaySec above zero: released keys hold repeatSec at 0, and IsRepeat compares
        /// repeatSec against this value, so a zero delay would make every idle key read as
        /// repeating.
        /// </summary>
        [Tooltip("リピート開始の秒数")]
        [SerializeField]
        private float repeatDelaySec = 0.3f;
        [Tooltip("リピート間隔の秒数")]
        [SerializeField]
        private float repeatIntervalSec = 0.1f;
        /// <summary>
        /// Must be assigned in the Inspector: the frame coroutine and most Is... methods call into
        /// it without a null check.
        /// </summary>
        [Tooltip("キーパッド")]
        [SerializeField]
        private TestModeKeyPad keypad;

        // 各ボタンを押し続けている秒数
        private float[] pressSec = new float[TestModeUtility.EnumLength<Key>()];
        // 各ボタンをリピートする扱いにした秒数
        private float[] repeatSec = new float[TestModeUtility.EnumLength<Key>()];

        /// <summary>
        /// Digit text for each tenkey. TenkeyClear has no entry, so indexing the dictionary or its
        /// read-only view with it throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Key, string> TenkeyToString = new Dictionary<Key, string>()
        {
            { Key.Tenkey0, "0" },
            { Key.Tenkey1, "1" },
            { Key.Tenkey2, "2" },
            { Key.Tenkey3, "3" },
            { Key.Tenkey4, "4" },
            { Key.Tenkey5, "5" },
            { Key.Tenkey6, "6" },
            { Key.Tenkey7, "7" },
            { Key.Tenkey8, "8" },
            { Key.Tenkey9, "9" },
            { Key.Tenkey00, "00" },
        };
        #endregion

        #region プロパティ
        public TestModeKeyPad KeyPad => keypad;
        /// <summary>
        /// Wraps the same dictionary in a new read-only view on each call; callers can read entries
        /// but cannot add or change them.
        /// </summary>
        public ReadOnlyDictionary<Key, string> CreateTenkeyToStringDictionary()
        {
            return new ReadOnlyDictionary<Key, string>(TenkeyToString);
        }
        #endregion

        #region Unity change functions
        /// <summary>
        /// Unity runs an IEnumerator Start as a coroutine, so this loop executes once per frame,
        /// resuming after each yield return null for as long as the component lives.
        /// </summary>
        private IEnumerator Start()
        {
            while (true)
            {
                // The keypad history is shifted first so its trigger and release bits describe
                // this frame before IsPress reads them below.
                keypad.UpdateStatus();
                for (var i = 0; i < TestModeUtility.EnumLength<Key>(); i++)
                {
                    if (IsPress((Key)i))
                    {
                        // pressSec keeps growing for the whole hold, while repeatSec is the timer
                        // that gets snapped back.
                        pressSec[i] += Time.deltaTime;
                        repeatSec[i] += Time.deltaTime;
                        // Once repeatSec passes the delay by a full interval, it is snapped back
                        // to exactly repeatDelaySec, the value IsRepeat looks for. With 0.3 and
                        // 0.1, the first snap comes after about 0.4 s of holding and then again
                        // every 0.1 s, since each snap leaves 0.1 s to refill.
                        if (repeatSec[i] - repeatDelaySec >= repeatIntervalSec)
                        {
                            repeatSec[i] = repeatDelaySec;
                        }
                    }
                    else
                    {
                        // Releasing a key zeroes both timers, so the next press starts the delay
                        // again from the beginning.
                        pressSec[i] = 0f;
                        repeatSec[i] = 0f;
                    }
                }
                yield return null;
            }
        }
        #endregion

        /// <summary>
        /// Zeroes all hold timers. A key still held restarts its delay from zero on the next loop
        /// step, so apart from a fresh trigger, no repeat fires until delay plus interval has
        /// passed again.
        /// </summary>
        public void Clear()
        {
            System.Array.Clear(pressSec, 0, pressSec.Length);
            System.Array.Clear(repeatSec, 0, repeatSec.Length);
        }

        /// <summary>
        /// キーが押された瞬間
        /// </summary>
        public bool IsTrigger(Key key)
        {
            // Each Key ORs the on-screen keypad with a keyboard key; Enter also accepts the UJKIO
            // decide input, while Test, Service and Coin come only from UJKIO. Tenkey00 maps to
            // KeypadPeriod and TenkeyClear to KeypadEnter.
            switch(key)
            {
                case Key.Up:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Up) || Input.GetKeyDown(KeyCode.UpArrow);
                case Key.Down:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Down) || Input.GetKeyDown(KeyCode.DownArrow);
                case Key.Left:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Left) || Input.GetKeyDown(KeyCode.LeftArrow);
                case Key.Right:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Right) || Input.GetKeyDown(KeyCode.RightArrow);
                case Key.Enter:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Ok) || Input.GetKeyDown(KeyCode.Return) || UJKIO.IsDecideTrigger();
                case Key.Test:
                    return UJKIO.IsTrigger(BooleanInputType.Test);
                case Key.Service:
                    return UJKIO.IsTrigger(BooleanInputType.Service);
                case Key.Coin:
                    return UJKIO.IsTrigger(BooleanInputType.Coin);
                case Key.Tenkey0:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Tenkey0) || Input.GetKeyDown(KeyCode.Keypad0);
                case Key.Tenkey1:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Tenkey1) || Input.GetKeyDown(KeyCode.Keypad1);
                case Key.Tenkey2:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Tenkey2) || Input.GetKeyDown(KeyCode.Keypad2);
                case Key.Tenkey3:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Tenkey3) || Input.GetKeyDown(KeyCode.Keypad3);
                case Key.Tenkey4:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Tenkey4) || Input.GetKeyDown(KeyCode.Keypad4);
                case Key.Tenkey5:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Tenkey5) || Input.GetKeyDown(KeyCode.Keypad5);
                case Key.Tenkey6:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Tenkey6) || Input.GetKeyDown(KeyCode.Keypad6);
                case Key.Tenkey7:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Tenkey7) || Input.GetKeyDown(KeyCode.Keypad7);
                case Key.Tenkey8:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Tenkey8) || Input.GetKeyDown(KeyCode.Keypad8);
                case Key.Tenkey9:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Tenkey9) || Input.GetKeyDown(KeyCode.Keypad9);
                case Key.Tenkey00:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.Tenkey00) || Input.GetKeyDown(KeyCode.KeypadPeriod);
                case Key.TenkeyClear:
                    return keypad.IsTrigger(TestModeKeyPad.KeyKind.TenkeyClear) || Input.GetKeyDown(KeyCode.KeypadEnter);
            }
            // Reached only for a value outside the enum.
            return false;
        }

        /// <summary>
        /// キーが離された瞬間
        /// </summary>
        public bool IsRelease(Key key)
        {
            // Same mapping as IsTrigger using GetKeyUp, except that Enter has no UJKIO source
            // here, so releasing the UJKIO decide input reports no release.
            switch (key)
            {
                case Key.Up:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Up) || Input.GetKeyUp(KeyCode.UpArrow);
                case Key.Down:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Down) || Input.GetKeyUp(KeyCode.DownArrow);
                case Key.Left:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Left) || Input.GetKeyUp(KeyCode.LeftArrow);
                case Key.Right:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Right) || Input.GetKeyUp(KeyCode.RightArrow);
                case Key.Enter:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Ok) || Input.GetKeyUp(KeyCode.Return);
                case Key.Test:
                    return UJKIO.IsRelease(BooleanInputType.Test);
                case Key.Service:
                    return UJKIO.IsRelease(BooleanInputType.Service);
                case Key.Coin:
                    return UJKIO.IsRelease(BooleanInputType.Coin);
                case Key.Tenkey0:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Tenkey0) || Input.GetKeyUp(KeyCode.Keypad0);
                case Key.Tenkey1:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Tenkey1) || Input.GetKeyUp(KeyCode.Keypad1);
                case Key.Tenkey2:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Tenkey2) || Input.GetKeyUp(KeyCode.Keypad2);
                case Key.Tenkey3:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Tenkey3) || Input.GetKeyUp(KeyCode.Keypad3);
                case Key.Tenkey4:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Tenkey4) || Input.GetKeyUp(KeyCode.Keypad4);
                case Key.Tenkey5:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Tenkey5) || Input.GetKeyUp(KeyCode.Keypad5);
                case Key.Tenkey6:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Tenkey6) || Input.GetKeyUp(KeyCode.Keypad6);
                case Key.Tenkey7:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Tenkey7) || Input.GetKeyUp(KeyCode.Keypad7);
                case Key.Tenkey8:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Tenkey8) || Input.GetKeyUp(KeyCode.Keypad8);
                case Key.Tenkey9:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Tenkey9) || Input.GetKeyUp(KeyCode.Keypad9);
                case Key.Tenkey00:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.Tenkey00) || Input.GetKeyUp(KeyCode.KeypadPeriod);
                case Key.TenkeyClear:
                    return keypad.IsRelease(TestModeKeyPad.KeyKind.TenkeyClear) || Input.GetKeyUp(KeyCode.KeypadEnter);
            }
            return false;
        }

        /// <summary>
        /// キーが押されている瞬間
        /// </summary>
        public bool IsPress(Key key)
        {
            // Held-state counterpart of IsTrigger; the Start loop calls this for every Key each
            // frame to drive the hold timers.
            switch (key)
            {
                case Key.Up:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Up) || Input.GetKey(KeyCode.UpArrow);
                case Key.Down:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Down) || Input.GetKey(KeyCode.DownArrow);
                case Key.Left:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Left) || Input.GetKey(KeyCode.LeftArrow);
                case Key.Right:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Right) || Input.GetKey(KeyCode.RightArrow);
                case Key.Enter:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Ok) || Input.GetKey(KeyCode.Return) || UJKIO.IsDecidePress();
                case Key.Test:
                    return UJKIO.GetBoolean(BooleanInputType.Test);
                case Key.Service:
                    return UJKIO.GetBoolean(BooleanInputType.Service);
                case Key.Coin:
                    return UJKIO.GetBoolean(BooleanInputType.Coin);
                case Key.Tenkey0:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Tenkey0) || Input.GetKey(KeyCode.Keypad0);
                case Key.Tenkey1:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Tenkey1) || Input.GetKey(KeyCode.Keypad1);
                case Key.Tenkey2:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Tenkey2) || Input.GetKey(KeyCode.Keypad2);
                case Key.Tenkey3:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Tenkey3) || Input.GetKey(KeyCode.Keypad3);
                case Key.Tenkey4:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Tenkey4) || Input.GetKey(KeyCode.Keypad4);
                case Key.Tenkey5:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Tenkey5) || Input.GetKey(KeyCode.Keypad5);
                case Key.Tenkey6:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Tenkey6) || Input.GetKey(KeyCode.Keypad6);
                case Key.Tenkey7:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Tenkey7) || Input.GetKey(KeyCode.Keypad7);
                case Key.Tenkey8:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Tenkey8) || Input.GetKey(KeyCode.Keypad8);
                case Key.Tenkey9:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Tenkey9) || Input.GetKey(KeyCode.Keypad9);
                case Key.Tenkey00:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.Tenkey00) || Input.GetKey(KeyCode.KeypadPeriod);
                case Key.TenkeyClear:
                    return keypad.IsPress(TestModeKeyPad.KeyKind.TenkeyClear) || Input.GetKey(KeyCode.KeypadEnter);
            }
            return false;
        }

        /// <summary>
        /// リピートの扱いかどうか
        /// </summary>
        public bool IsRepeat(Key key)
        {
            // The press frame always counts as a repeat, so a short tap acts once immediately.
            if (IsTrigger(key))
            {
                return true;
            }
            // repeatSec equals repeatDelaySec only between a snap in the Start loop and that
            // loop's next accumulation, so this reads true about once per repeat interval while
            // the key is held.
            return Mathf.Approximately(repeatSec[(int)key], repeatDelaySec);
        }

        /// <summary>
        /// 押下するとリピートの扱いにするが、リピートの扱いに入ってからの秒数を取得。
        /// </summary>
        public float GetSecAfterRepeat(Key key)
        {
            // Example: a 0.75 s hold with a 0.3 s delay gives 0.45; any hold shorter than the
            // delay gives 0.
            return Mathf.Max(pressSec[(int)key] - repeatDelaySec, 0);
        }

        /// <summary>
        /// 押下し続けている秒数を取得
        /// </summary>
        public float GetPressSec(Key key)
        {
            // Value as of the last Start loop step; it is 0 while the key is released or right
            // after Clear.
            return pressSec[(int)key];
        }


        /*    ↓下記、メニュー項目で共有する操作はこちらに集約してください↓    */

        /// <summary>
        /// 選択中メニューを１つ前に変更する操作
        /// </summary>
        public bool IsMenuUp()
        {
            return IsRepeat(Key.Up);
        }

        /// <summary>
        /// 選択中メニューを１つ後ろに変更する操作
        /// </summary>
        public bool IsMenuDown()
        {
            // Test acts as a one-shot down step, so Test and Service alone are enough to move
            // through the menu (Test) and enter an item (Service, see IsMenuExecute).
            return IsRepeat(Key.Down) || IsTrigger(Key.Test);
        }

        /// <summary>
        /// 項目に入る操作
        /// </summary>
        public bool IsMenuExecute()
        {
            // Shares the Enter and Service triggers with IsMenuExit, so both return true on the
            // same press; the calling screen's state decides which one applies.
            return IsTrigger(Key.Enter) || IsTrigger(Key.Service);
        }

        /// <summary>
        /// 項目から出る操作
        /// </summary>
        public bool IsMenuExit()
        {
            return IsTrigger(Key.Service) || keypad.IsTrigger(TestModeKeyPad.KeyKind.Ok) || IsTrigger(Key.Enter);
        }

        /// <summary>
        /// 値を１つ増やす操作
        /// </summary>
        public bool IsAddValue()
        {
            // Right repeats while held, and Service adds one step per press; IsSubValue has no
            // cabinet-switch counterpart for decreasing.
            return IsRepeat(Key.Right) || IsTrigger(Key.Service);
        }

        /// <summary>
        /// 値を１つ減らす操作
        /// </summary>
        public bool IsSubValue()
        {
            return IsRepeat(Key.Left);
        }

        /// <summary>
        /// 値を１つ増やす操作
        /// </summary>
        public bool IsAddValueTrigger()
        {
            // Press-only versions of IsAddValue and IsSubValue: holding the key gives a single
            // step.
            return IsTrigger(Key.Right) || IsTrigger(Key.Service);
        }

        /// <summary>
        /// 値を１つ減らす操作
        /// </summary>
        public bool IsSubValueTrigger()
        {
            return IsTrigger(Key.Left);
        }

        /// <summary>
        /// YestorNoの項目を操作する場合の操作
        /// </summary>
        public bool IsYesOrNo()
        {
            // Reports no direction: any repeat of Left or Right, or a Test press, means the choice
            // is toggled.
            return IsRepeat(Key.Left) || IsRepeat(Key.Right) || IsTrigger(Key.Test);
        }

        /// <summary>
        /// キャリブレーションの各種情報を増加する操作
        /// </summary>
        public bool IsCalibrationAddValue()
        {
            // Same split as IsAddValue, but with Test instead of Service as the one-shot increase.
            return IsRepeat(Key.Right) || IsTrigger(Key.Test);
        }

        /// <summary>
        /// キャリブレーションの各種情報を減少する操作
        /// </summary>
        public bool IsCalibrationSubValue()
        {
            return IsRepeat(Key.Left);
        }

        /// <summary>
        /// キーテスターモードを抜ける操作
        /// </summary>
        public bool IsInputCheckExit()
        {
            // Test must already be held when Service goes down. The on-screen Ok button alone also
            // exits, but keyboard Return does not.
            return (IsPress(Key.Test) && IsTrigger(Key.Service)) || keypad.IsTrigger(TestModeKeyPad.KeyKind.Ok);
        }

        public bool IsMechanismCheckChangeValue()
        {
            // Press-only, so holding Left, Right or Test changes the value once.
            return IsTrigger(Key.Left) || IsTrigger(Key.Right) || IsTrigger(Key.Test);
        }

        /// <summary>
        /// Cursor moves use Right (or Test) to go forward and Left to go back; the offset pair
        /// below uses Up (or Service) and Down.
        /// </summary>
        public bool IsGameAddNumberCursor()
        {
            return IsRepeat(Key.Right) || IsTrigger(Key.Test);
        }

        public bool IsGameSubNumberCursor()
        {
            return IsRepeat(Key.Left);
        }

        public bool IsGameOptionsAddOffset()
        {
            return IsRepeat(Key.Up) || IsTrigger(Key.Service);
        }

        public bool IsGameOptionsSubOffset()
        {
            return IsRepeat(Key.Down);
        }

        /// <summary>
        /// Same key pattern as the cursor methods: Right or Test goes forward, Left goes back.
        /// </summary>
        public bool IsBookKeepingPageGo()
        {
            return IsRepeat(Key.Right) || IsTrigger(Key.Test);
        }

        public bool IsBookKeepingPageBack()
        {
            return IsRepeat(Key.Left);
        }

        public bool IsClockAddTimeCursor()
        {
            return IsRepeat(Key.Right) || IsTrigger(Key.Test);
        }

        public bool IsClockSubTimeCursor()
        {
            return IsRepeat(Key.Left);
        }

        /// <summary>
        /// Follows the game-options offset pair: Up or Service adds, Down subtracts.
        /// </summary>
        public bool IsClockAddOffset()
        {
            return IsRepeat(Key.Up) || IsTrigger(Key.Service);
        }

        public bool IsClockSubOffset()
        {
            return IsRepeat(Key.Down);
        }

        /// <summary>
        /// テストモード入場状態で、任意のテストモード状態へ移動するための特殊な操作
        /// </summary>
        public bool IsSpecialOperation()
        {
            // The Left-and-Right branch checks only held state, so it stays true on every frame
            // both are held; the Test-plus-Service branch fires only on the Service press frame.
            return (IsPress(Key.Left) && IsPress(Key.Right)) || (IsPress(Key.Test) && IsTrigger(Key.Service));
        }

        /*    ↑上記、メニュー項目で共有する操作はこちらに集約してください↑    */


        /*　以下はフレームワーク上で実施するべきことを記載する。　*/

        public void ClearInTestMode()
        {
            SetAllLamps(false);
            SetCardReader(false);
            SetCoinBlocker(false);
        }

        public void ClearOutTestMode()
        {
            // Only the coin blocker is set back to true here; the card reader keeps the state
            // ClearInTestMode gave it.
            SetCoinBlocker(true);
        }

        public void SetAllLamps(bool isOn)
        {
            CYNEBEX.Logger.Log($"SetAllLamps:{isOn}");
        }

        public void SetCardReader(bool isOn)
        {
            UJKIO.SetBoolean(BooleanOutputType.CardReader, isOn);
        }

        public void SetCoinBlocker(bool isOpen)
        {
            UJKIO.SetBoolean(BooleanOutputType.CoinBlocker, isOpen);
        }

        /// <summary>
        /// コイン枚数取得
        /// </summary>
        public int GetCoinCounter()
        {
            return UJKIO.GetInt(IntInputType.Coin);
        }

        /// <summary>
        /// カード読み込みチェック
        /// </summary>
        /// <returns>
        /// 1つ目：読み込みの有無
        /// 2つ目：カードタイプ
        /// 3つ目：カードID
        /// </returns>
        public (bool isTouch, AvsTypes.CardType cardType, string cardId) GetCardInfo()
        {
            // Starts from no-card defaults; when no card is reported, only isTouch is meaningful,
            // so callers should check it first.
            var data = (false, AvsTypes.CardType.aime, "");
            var from_ujk = UJKIO.GetCardUid();
            // A null result from GetCardUid means no card was read.
            data.Item1 = from_ujk != null;
            if (from_ujk != null)
            {
                // A plain enum cast: a type number with no matching CardType member is passed
                // through unchanged as an unnamed value.
                data.Item2 = (AvsTypes.CardType)from_ujk.type;
                data.Item3 = from_ujk.uid;
            }
            return data;
        }
    }
}
