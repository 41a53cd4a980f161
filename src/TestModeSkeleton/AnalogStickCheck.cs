/*
 * Runs a live analog stick check and a three-step calibration on a TestModeBase screen. Start
 * copies the saved calibration from CabinetManager.AStick into the options dictionary and then
 * into an AnalogStick, whose GetX/GetY apply that calibration to the raw reading. A
 * StateFuncManager then runs one state function per frame. StateCheck shows live values, and a
 * special operation moves through StateInputMin (centre), StateInputMax (range) and
 * StateInputIgnore (dead zone). The calibration ends in StateFinish or StateAbort, and both return
 * to StateCheck. OnSave writes the options back to the cabinet data, and IsModification reports
 * whether a calibration reached StateFinish.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TestModeSkeleton
{
    public class AnalogStickCheck : TestModeBase
    {
        /// <summary>
        /// 必要なオブジェクト
        /// </summary>
        [SerializeField, Tooltip("アナログスティックチェッカー")] AnalogStickChecker checker;

        /// <summary>
        /// Seconds after entering a state during which StateCheck and the calibration states ignore
        /// their buttons. It is compared against manager.Sec, which counts from the state's entry.
        /// </summary>
        static readonly float WaitInputSec = 0.5f;

        /// <summary>
        /// テスト用オブジェクトの保持
        /// </summary>
        Dictionary<string, TestModeValue> options =
            new Dictionary<string, TestModeValue>
            {
                { "X/Cen",
                    new TestModeValue(
                        TestModeSkeleton.CabinetDef.AnalogStickDef.CenterSetting,
                        false
                    )
                },
                { "X/Min",
                    new TestModeValue(
                        TestModeSkeleton.CabinetDef.AnalogStickDef.MinSetting,
                        false
                    )
                },
                { "X/Max",
                    new TestModeValue(
                        TestModeSkeleton.CabinetDef.AnalogStickDef.MaxSetting,
                        false
                    )
                },
                { "Y/Cen",
                    new TestModeValue(
                        TestModeSkeleton.CabinetDef.AnalogStickDef.CenterSetting,
                        false
                    )
                },
                { "Y/Min",
                    new TestModeValue(
                        TestModeSkeleton.CabinetDef.AnalogStickDef.MinSetting,
                        false
                    )
                },
                { "Y/Max",
                    new TestModeValue(
                        TestModeSkeleton.CabinetDef.AnalogStickDef.MaxSetting,
                        false
                    )
                },
                { "IgnorePercent",
                    new TestModeValue(
                        TestModeSkeleton.CabinetDef.AnalogStickDef.IgnorePercentSetting,
                        true
                    )
                },
            };

        /// <summary>
        /// Live calibration used for the cursor and the calibrated readouts. It changes only
        /// through Set(options) or the field writes made when a calibration step is confirmed, so
        /// during a step it still holds the earlier values.
        /// </summary>
        AnalogStick input = new AnalogStick();

        /// <summary>
        /// Set true in StateFinish and cleared when a calibration starts in StateInputMin;
        /// IsModification returns it as is.
        /// </summary>
        bool isSave;

        /// <summary>
        /// メニュー内に表示されるタイトル名
        /// </summary>
        protected override string TitleName => "<l>ANALOG STICK CHECK</l>";

        /// <summary>
        /// コルーチンの開始
        /// </summary>
        IEnumerator Start()
        {
            help.Set(TestModeHelp.HelpType.Calibration, false);

            // Saved values are loaded into the options before input.Set, so the first frames of
            // StateCheck already show calibrated positions.
            options["X/Cen"].Set(CabinetManager.AStick.Data.X.Center);
            options["X/Min"].Set(CabinetManager.AStick.Data.X.Min);
            options["X/Max"].Set(CabinetManager.AStick.Data.X.Max);
            options["Y/Cen"].Set(CabinetManager.AStick.Data.Y.Center);
            options["Y/Min"].Set(CabinetManager.AStick.Data.Y.Min);
            options["Y/Max"].Set(CabinetManager.AStick.Data.Y.Max);
            options["IgnorePercent"].Set(CabinetManager.AStick.Data.IgnorePercent);

            // Copies centre, min, max and ignore percent for both axes into input, so GetX/GetY
            // use the saved calibration from the first frame.
            input.Set(options);

            //ステートマネージャの設定
            StateFuncManager manager =
                new StateFuncManager(StateCheck);

            //Exitメニュー以外が選択されている。
            while (!manager.IsIdle())
            {
                // The loop ends only after StateCheck calls ChangeIdle on a menu exit; the
                // calibration states always go back to StateCheck instead. CoMainExit then runs to
                // completion before Exit is called.
                manager.Update(input);
                yield return null;
            }

            yield return CoMainExit(null);

            Exit();
        }

        /// <summary>
        /// アナログスティックの値の確認
        /// </summary>
        void StateCheck(StateFuncManager manager, object param)
        {
            //初回時の処理
            if (manager.IsStart)
            {
                // Runs on every entry, including returns from StateFinish and StateAbort, so the
                // subtitle and step prompt left by a calibration are cleared.
                SetSubTitle("");
                checker.SetPrompt("");

                help.Set(TestModeHelp.HelpType.Calibration, false);
            }

            // Buttons are read only once WaitInputSec has passed since entering the state; the
            // display update below still runs every frame.
            if (manager.Sec > WaitInputSec)
            {
                //2つ同時押し入力はキャリブレーション設定に移る
                if (SingletonBehaviour<TestModeInput>.Instance.IsSpecialOperation())
                {
                    // Here the special operation starts calibration, while in the calibration
                    // states the same input aborts it.
                    manager.Change(StateInputMin);
                }

                //キャリブレーション設定ではない かつ メニューのEXIT入力
                else if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExit())
                {
                    manager.ChangeIdle();
                }
            }

            // Shows calibrated and raw values for both axes. No ignore percent is passed, so the
            // dead-zone image is scaled to zero in this state.
            checker.Set(
                AnalogStickChecker.DefaultCoordinatesText(input.GetX(), input.GetY(), input.GetRawX(), input.GetRawY()), input.GetX(), input.GetY());
        }

        /// <summary>
        /// 中心座標の入力
        /// </summary>
        void StateInputMin(StateFuncManager manager, object param)
        {
            //初回時の処理
            if (manager.IsStart)
            {
                //余分なキー入力を与えないためのリセット
                options.Values.ToList().ForEach(v => v.ToStart());
                // After ToStart, input is reloaded from the options, so the cursor uses the same
                // calibration the options now hold.
                input.Set(options);
                // A new calibration attempt clears isSave; only reaching StateFinish sets it
                // again.
                isSave = false;

                SetSubTitle("<l>CALIBRATION</l>");
                checker.SetPrompt("STEP1:<l>CALIBRATION STEP1</l>");

                //ヘルプ表示
                help.Set(TestModeHelp.HelpType.CalibrationStep1or2, false);
            }

            //CENTER座標に渡されるアナログスティックの座標を継続的に代入し、反映させる
            options["X/Cen"].ForcedChange(input.GetRawX());
            // The centre options follow the raw stick every frame while this step is open. The
            // reading on the frame Execute is pressed becomes the centre.
            options["Y/Cen"].ForcedChange(input.GetRawY());

            if (manager.Sec > WaitInputSec)
            {
                //ENTERボタン入力 -> 次のメニューが可能
                if (SingletonBehaviour<TestModeInput>.Instance.IsSpecialOperation())
                {
                    // The special operation aborts the whole calibration from any step.
                    manager.Change(StateAbort);
                }
                else if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExecute())
                {
                    // Only the centre goes into input here. Min, max and ignore percent keep their
                    // reset values until later steps confirm them.
                    input.X.Center = options["X/Cen"].Current;
                    input.Y.Center = options["Y/Cen"].Current;
                    manager.Change(StateInputMax);
                }
            }

            // The 00000 format pads values to five digits, e.g. 512 shows as 00512.
            checker.Set(
                $"<l>CENTER X</l>:{options["X/Cen"].Current:00000}\n" +
                $"<l>CENTER Y</l>:{options["Y/Cen"].Current:00000}", input.GetX(), input.GetY());
        }

        /// <summary>
        /// 最小値・最大値の入力
        /// </summary>
        void StateInputMax(StateFuncManager manager, object param)
        {
            //初回時の処理
            if (manager.IsStart)
            {
                // On entry, min and max are seeded 1000 on either side of the current raw reading.
                // For example, raw X 2048 gives 1048 and 3048, so the range starts wide and only
                // grows from there.
                options["X/Min"].ForcedChange(input.GetRawX() - 1000);
                options["X/Max"].ForcedChange(input.GetRawX() + 1000);
                options["Y/Min"].ForcedChange(input.GetRawY() - 1000);
                options["Y/Max"].ForcedChange(input.GetRawY() + 1000);

                checker.SetPrompt("STEP2:<l>CALIBRATION STEP2</l>");

                //ヘルプ表示
                help.Set(TestModeHelp.HelpType.CalibrationStep1or2, false);
            }

            //MIN座標に渡されるアナログスティックの座標を継続的に代入し、反映させる
            options["X/Min"].ForcedChange(Mathf.Min(input.GetRawX(), options["X/Min"].Current));
            // Each frame the stored extremes widen to include the current reading and never
            // shrink. With max 3048, a reading of 3900 raises it to 3900, while a reading of 2500
            // leaves it unchanged.
            options["X/Max"].ForcedChange(Mathf.Max(input.GetRawX(), options["X/Max"].Current));
            options["Y/Min"].ForcedChange(Mathf.Min(input.GetRawY(), options["Y/Min"].Current));
            options["Y/Max"].ForcedChange(Mathf.Max(input.GetRawY(), options["Y/Max"].Current));

            if (manager.Sec > WaitInputSec)
            {
                //ENTERボタン入力 -> 次のメニューが可能
                if (SingletonBehaviour<TestModeInput>.Instance.IsSpecialOperation())
                {
                    manager.Change(StateAbort);
                }
                else if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExecute())
                {
                    // All four bounds are copied into input together, so the cursor switches to
                    // the new range only when Execute confirms it.
                    input.X.Min = options["X/Min"].Current;
                    input.X.Max = options["X/Max"].Current;
                    input.Y.Min = options["Y/Min"].Current;
                    input.Y.Max = options["Y/Max"].Current;

                    manager.Change(StateInputIgnore);
                }
            }
            checker.Set(
                $"<l>RANGE OF X</l>:{options["X/Min"].Current:00000}-{options["X/Max"].Current:00000}\n" +
                $"<l>RANGE OF Y</l>:{options["Y/Min"].Current:00000}-{options["Y/Max"].Current:00000}", 
                input.GetX(), input.GetY());
        }

        /// <summary>
        /// 無効%規制
        /// </summary>
        void StateInputIgnore(StateFuncManager manager, object param)
        {
            //初回時の処理
            if (manager.IsStart)
            {
                checker.SetPrompt("STEP3:<l>CALIBRATION STEP3</l>");
                //ヘルプ表示
                help.Set(TestModeHelp.HelpType.CalibrationStep3, false);
            }
            if (manager.Sec > WaitInputSec)
            {
                //ENTERボタン入力 -> さらにキャリブレーションデータの入力
                if (SingletonBehaviour<TestModeInput>.Instance.IsSpecialOperation())
                {
                    manager.Change(StateAbort);
                }
                else if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExecute())
                {
                    // The ignore percent in input changes only on Execute. Until then the cursor
                    // uses the earlier dead zone, while the image previews the edited one.
                    input.IgnorePercent = options["IgnorePercent"].Current;
                    manager.Change(StateFinish);
                }
                else if (SingletonBehaviour<TestModeInput>.Instance.IsCalibrationAddValue() || SingletonBehaviour<TestModeInput>.Instance.IsCalibrationSubValue())
                {
                    // Change is passed true for add and false for subtract; if both inputs are
                    // read in the same frame, add wins.
                    options["IgnorePercent"].Change(SingletonBehaviour<TestModeInput>.Instance.IsCalibrationAddValue());
                }
            }

            // Passing the edited percentage scales the dead-zone image to it, e.g. 20 gives a
            // scale of 0.2.
            checker.Set(
                $"<l>UNDETECTED RANGE</l>:{options["IgnorePercent"].Current}%", input.GetX(), input.GetY(), options["IgnorePercent"].Current);
        }

        /// <summary>
        /// Shows the completion notice, then returns to StateCheck after MessageWaitingSec. The new
        /// calibration stays in options and input.
        /// </summary>
        void StateFinish(StateFuncManager manager, object param)
        {
            //初回時の処理
            if (manager.IsStart)
            {
                // Setting isSave here is what makes IsModification true; the values reach the
                // cabinet only through OnSave.
                isSave = true;
                notice.StartCompleted();
            }

            //初回時含め、一定時間後に動く処理
            if (manager.Sec > MessageWaitingSec)
            {
                notice.Stop();
                manager.Change(StateCheck);
            }
        }

        /// <summary>
        /// Reverts every option with ToStart and reloads input from them, discarding any step
        /// already confirmed into input.
        /// </summary>
        void StateAbort(StateFuncManager manager, object param)
        {
            //初回時の処理
            if (manager.IsStart)
            {
                //値を開始時の状態に戻す
                options.Values.ToList().ForEach(v => v.ToStart());
                input.Set(options);
                notice.StartAbort();
            }

            //初回時含め、一定時間後に動く処理
            if (manager.Sec > MessageWaitingSec)
            {
                notice.Stop();
                manager.Change(StateCheck);
            }
        }

        /// <summary>
        /// オプションの決定時
        /// </summary>
        protected override void OnSave()
        {
            //キャビネット設定の保存

            CabinetManager.AStick.Data.Initialized = true;
            // Centre, min and max are passed in that order to Stick.Set, the same order
            // AnalogStick.Set uses.
            CabinetManager.AStick.Data.X.Set(options["X/Cen"].Current, options["X/Min"].Current, options["X/Max"].Current);
            CabinetManager.AStick.Data.Y.Set(options["Y/Cen"].Current, options["Y/Min"].Current, options["Y/Max"].Current);
            CabinetManager.AStick.Data.IgnorePercent = options["IgnorePercent"].Current;
            // Initialized is set before Save, so the flag is stored together with the new
            // calibration.
            CabinetManager.AStick.Save();
        }

        /// <summary>
        /// 表示から又は設定から、値が変更されたか(必要なもののみ)
        /// </summary>
        protected override bool IsModification()
        {
            // True only after a calibration reached StateFinish with no later calibration started.
            // Confirming individual steps alone does not make it true.
            return isSave;
        }
    }
}
