/*
 * Static table mapping game keys to Unity input button names, plus the four stick axis names. The
 * static constructor fills the defaults through reset, and SetKeySetting rewrites an existing
 * entry in place.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// GamePad.GAME_KEYとUnityで定義されてるボタン/軸情報の対応づけ。
    /// 具体的に対応づけ情報が特にセットされていない場合は、UnityのProject Settings -> Inputで設定されてるデフォルトを参照。
    /// </summary>
    public static class KeyConfig
    {
        static KeyConfig()
        {
            reset();
        }
        private static void reset()
        {
            // A fresh dictionary replaces any previous one, and seven keys receive default buttons
            // here.
            KeySettingDict = new Dictionary<GamePad.GAME_KEY, KeySetting>();
            KeySettingDict[GamePad.GAME_KEY.JUMP]     = new KeySetting(INPUTTYPE.BUTTON, "Button1");
            KeySettingDict[GamePad.GAME_KEY.SLIDE]    = new KeySetting(INPUTTYPE.BUTTON, "Button2");
            KeySettingDict[GamePad.GAME_KEY.ACTION]   = new KeySetting(INPUTTYPE.BUTTON, "Button7");
            KeySettingDict[GamePad.GAME_KEY.DASH]     = new KeySetting(INPUTTYPE.BUTTON, "Button4");
            KeySettingDict[GamePad.GAME_KEY.RESET_CAMERA] = new KeySetting(INPUTTYPE.BUTTON, "Button11");
            KeySettingDict[GamePad.GAME_KEY.SKILL]    = new KeySetting(INPUTTYPE.BUTTON, "Button0");
            KeySettingDict[GamePad.GAME_KEY.SKILL_CHANGE]    = new KeySetting(INPUTTYPE.BUTTON, "Button5");
            VerticalRightKeyAxisName = "4thAxisInvert";
            HorizontalRightKeyAxisName = "3rdAxis";
            VerticalLeftKeyAxisName = "YAxisInvert";
            HorizontalLeftKeyAxisName = "XAxis";
        }

        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException for a key missing from the
        /// dictionary. The stored object is changed in place, so anyone holding that KeySetting
        /// sees the new values, and _border keeps its value.
        /// </summary>
        public static void SetKeySetting(GamePad.GAME_KEY key, string name, INPUTTYPE inputType)
        {
            KeySetting keySetting = KeySettingDict[key];
            keySetting._buttonName = name;
            keySetting._inputType = inputType;
        }

        public enum INPUTTYPE
        {
            BUTTON,
            AXIS,
            MAX
        }


        /// <summary>
        /// Only reset assigns the dictionary itself, but callers can still read and change its
        /// entries.
        /// </summary>
        public static Dictionary<GamePad.GAME_KEY, KeySetting> KeySettingDict
        {
            get;
            private set;
        }
        public static string VerticalRightKeyAxisName
        {
            get;set;
        }
        public static string HorizontalRightKeyAxisName
        {
            get; set;
        }
        public static string VerticalLeftKeyAxisName
        {
            get; set;
        }
        public static string HorizontalLeftKeyAxisName
        {
            get; set;
        }

        public class KeySetting
        {
            public INPUTTYPE _inputType;
            public string _buttonName;
            /// <summary>
            /// Starts at 0.5 for every setting; neither the constructor arguments nor SetKeySetting
            /// change it.
            /// </summary>
            public float _border;

            public KeySetting(INPUTTYPE inputType, string buttonName)
            {
                _inputType = inputType;
                _buttonName = buttonName;
                _border = 0.5f;
            }
        }
    }
}
