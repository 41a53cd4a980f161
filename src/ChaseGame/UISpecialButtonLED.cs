/*
 * Drives one lamp from two static readiness flags: each setter stores its flag and, only when the
 * value changes, writes the OR of both flags to the lamp.
 */
namespace ChaseGame
{
    public class UISpecialButtonLED
    {
        private static bool _SkillOK;
        private static bool _ItemOK;

        public static bool SkillOK
        {
            set
            {
                if (_SkillOK != value)
                {
                    _SkillOK = value;

                    // Example: a skill that becomes false while the item flag is true keeps the
                    // lamp on.
                    UJKIO.SetBoolean(BooleanOutputType.SpecialButtonLamp, _ItemOK || _SkillOK);
                }
            }
        }
        public static bool ItemOK
        {
            set
            {
                if (_ItemOK != value)
                {
                    _ItemOK = value;

                    UJKIO.SetBoolean(BooleanOutputType.SpecialButtonLamp, _ItemOK || _SkillOK);
                }
            }
        }
    }
}
