/*
 * Turns raw analog stick readings into deflection values using a centre, minimum and maximum
 * stored per axis plus a shared dead-zone percentage. GetX and GetY read the persisted SaveData
 * and pass it to the static GetCalibratedData, which does the scaling. SaveData and its nested
 * Stick hold the values that CabinetSettingsBase stores, and Default resets them from the
 * AnalogStickDef setting defaults.
 */
using UnityEngine;
using TestModeSkeleton.CabinetDef;

namespace TestModeSkeleton
{
    /// <summary>
    /// Stores its settings under the label below through CabinetSettingsBase, with SaveData as the
    /// stored shape.
    /// </summary>
    public class AnalogStickCalibration : CabinetSettingsBase<AnalogStickCalibration.SaveData>
    {
        public override string Label => "astick";

        public override void Factory()
        {
        }

        /// <summary>
        /// Passes the X limits and the shared dead zone through unchanged, so stick travel above
        /// the X centre comes out negative.
        /// </summary>
        public float GetX(int value) => GetCalibratedData(value, Data.X.Center, Data.X.Min, Data.X.Max, Data.IgnorePercent);
        /// <summary>
        /// Flips the sign of the calibrated result, so stick travel above the Y centre comes out
        /// positive.
        /// </summary>
        public float GetY(int value) => -GetCalibratedData(value, Data.Y.Center, Data.Y.Min, Data.Y.Max, Data.IgnorePercent);

        /// <summary>
        /// Returns the deflection on a -1 to 1 scale. The usable travel is 90% of the distance from
        /// centre to the limit on that side, and the dead zone is ignorePercent of that travel.
        /// Example: center 128, max 228, 20% ignore gives tmp 90, dead zone 18 and range 72; value
        /// 200 gives (72 - 18) / 72 = 0.75, returned as -0.75 (see the sign below).
        /// </summary>
        public static float GetCalibratedData(int value, int center, int min, int max, int ignorePercent)
        {
            float deg = 0;

            // Chooses the limit on the same side as the reading, so each half of the stick scales
            // on its own; a reading equal to the centre uses the lower side.
            int tmp = (value > center) ? (max - center) : (center - min);
            // Integer arithmetic truncates, so a travel of 15 becomes 13, not 13.5.
            tmp = tmp * 9 / 10;

            // A travel of zero or less, such as a centre set at or past the limit, leaves the
            // result at 0 instead of dividing by it.
            if (0 < tmp)
            {
                // Percentages outside 0 to 100 are clamped, so 150 acts as 100 and -5 acts as 0.
                float signalIgnoreRatio = Mathf.Clamp(ignorePercent, 0, 100) / 100f;
                float signalRange = tmp * (1f - signalIgnoreRatio);

                // An ignore setting of 100% makes the range zero; this check returns 0 then
                // instead of dividing by zero.
                if (!Mathf.Approximately(signalRange, 0f))
                {
                    // Readings inside the dead zone clamp to 0, and readings past 90% of the
                    // travel clamp to the full range, so the result saturates at 1 before the raw
                    // limit is reached.
                    deg = Mathf.Clamp(Mathf.Abs(value - center) - tmp * signalIgnoreRatio, 0f, signalRange) / signalRange;

                    // With the unconditional flip below, a reading below the centre is negated
                    // twice and ends up positive, while one above it ends up negative.
                    if (value < center)
                    {
                        deg *= -1;
                    }

                    deg *= -1;
                }
            }

            return deg;
        }

        public class SaveData : CabinetSaveDataBase
        {
            public Stick X { get; set; } = new Stick();
            public Stick Y { get; set; } = new Stick();
            public bool Initialized { get; set; }
            /// <summary>
            /// This getter always returns false, whatever Initialized holds.
            /// </summary>
            public bool NeedInitialize { get => false; }
            public int IgnorePercent { get; set; }

            /// <summary>
            /// Restores both axes and the dead zone to their AnalogStickDef defaults and clears
            /// Initialized.
            /// </summary>
            public override void Default()
            {
                Initialized = false;
                X.Default();
                Y.Default();
                IgnorePercent = AnalogStickDef.IgnorePercentSetting.Default;
            }

            public class Stick
            {
                public int Center { get; set; }
                public int Min { get; set; }
                public int Max { get; set; }

                public void Default()
                {
                    Set(AnalogStickDef.CenterSetting.Default, AnalogStickDef.MinSetting.Default, AnalogStickDef.MaxSetting.Default);
                }

                public void Set(int center, int min, int max)
                {
                    Center = center;
                    Min = min;
                    Max = max;
                }
            }
        }
    }
}
