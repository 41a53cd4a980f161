/*
 * Fills and highlights the label array of an LED settings screen. Each label's position in text is
 * the integer value of a settings-mode enum, so one array serves three separate modes. The
 * TextSetting overloads write the values for a part setting or a wave animation. The SelectText
 * overloads turn the chosen mode's label blue-violet and every other visited label white.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.System
{
    public class WaveSettingViewer: MonoBehaviour
    {
        [SerializeField]
        Text[] text;
        public void TextSetting(int index, ByteArrayOutputType type, PartsWaveDataParam param)
        {
            // Counts upward from OutPut and stops at the smaller of text.Length and 5, so no label
            // past those limits is touched.
            for (var i = LedAnimationSetter.PartsSettingMode.OutPut; (int)i < text.Length && (int)i < 5; i++)
            {
                string set = string.Empty;
                switch (i)
                {
                    case LedAnimationSetter.PartsSettingMode.Index:
                        set = "保存No : " + index.ToString();
                        break;
                    case LedAnimationSetter.PartsSettingMode.OutPut:
                        set = "対象パーツ : " + type.ToString();
                        break;
                    case LedAnimationSetter.PartsSettingMode.Anime:
                        set = "アニメーション : " + param.animationType.ToString();
                        break;
                    case LedAnimationSetter.PartsSettingMode.Param1:
                        set = "横幅 : " + param.param1.ToString();
                        break;
                    case LedAnimationSetter.PartsSettingMode.Param2:
                        set = "減衰にかかる幅 : " + param.param2.ToString();
                        break;
                }
                // Every visited label is rewritten; a mode with no case gets an empty string.
                text[(int)i].text = set;
            }
        }
        public void SelectText(LedAnimationSetter.PartsSettingMode selectmode)
        {
            for (var i = LedAnimationSetter.PartsSettingMode.OutPut; (int)i < text.Length && (int)i < 5; i++)
            {
                if (selectmode == i)
                {
                    // The selected label becomes (136, 136, 255); every other label in range is
                    // reset to white, so only one label stays highlighted.
                    text[(int)i].color = new Color32(136, 136, 255, 255);
                }
                else
                {
                    text[(int)i].color = new Color32(255, 255, 255, 255);
                }
            }
        }

        public void SelectText(LedAnimationSetter.WavePatternSettingMode selectmode)
        {
            // Same highlight rule for wave pattern modes, counting from Index up to six labels.
            for (var i = LedAnimationSetter.WavePatternSettingMode.Index; (int)i < text.Length && (int)i < 6; i++)
            {
                if (selectmode == i)
                {
                    text[(int)i].color = new Color32(136, 136, 255, 255);
                }
                else
                {
                    text[(int)i].color = new Color32(255, 255, 255, 255);
                }
            }
        }
        public void TextSetting(int index, WaveAnimationDataParam animation, int PatternIndex )
        {
            WavePatternDataParam param;
            // An index past the pattern list falls back to a new WavePatternDataParam, so those
            // labels show its default values instead of throwing.
            if (PatternIndex < animation.pattern.Count)
            {
                param = animation.pattern[PatternIndex];
            }
            else
            {
                param = new WavePatternDataParam();
            }

            // Covers up to eight labels, each named by its WaveAnimationSettingMode value.
            for (var i = LedAnimationSetter.WaveAnimationSettingMode.Index; (int)i < text.Length && (int)i < 8; i++)
            {
                string set = string.Empty;
                switch (i)
                {
                    case LedAnimationSetter.WaveAnimationSettingMode.Index:
                        set = "保存パターン : " + animation.name;
                        break;
                    case LedAnimationSetter.WaveAnimationSettingMode.Playspeed:
                        set = "再生速度 : " + animation.playSpeed.ToString();
                        break;
                    case LedAnimationSetter.WaveAnimationSettingMode.Loop:
                        set = "ループ : " + animation.isLoop.ToString();
                        break;
                    case LedAnimationSetter.WaveAnimationSettingMode.All_Wait:
                        set = "再生間隔(フレーム) : " + animation.intervalFrame.ToString();
                        break;
                    case LedAnimationSetter.WaveAnimationSettingMode.ListIndex:
                        set = "順番 : " + param.index.ToString();
                        break;
                    case LedAnimationSetter.WaveAnimationSettingMode.AnimationIndex:
                        set = "パターンNo : " + param.index.ToString();
                        break;
                    case LedAnimationSetter.WaveAnimationSettingMode.Color:
                        // Shows the red, green and blue channels only; alpha is not displayed.
                        set = "カラー :  R " + param.color.r.ToString() + " G " + param.color.g.ToString() + " B " + param.color.b.ToString();
                        break;
                    case LedAnimationSetter.WaveAnimationSettingMode.Wait_Frame:
                        set = "待ちフレーム : " + param.waitFrame.ToString();
                        break;
                }
                text[(int)i].text = set;
            }
        }

        public void SelectText(LedAnimationSetter.WaveAnimationSettingMode selectmode)
        {
            // Same highlight rule for wave animation modes, up to eight labels.
            for (var i = LedAnimationSetter.WaveAnimationSettingMode.Index; (int)i < text.Length && (int)i < 8; i++)
            {
                if (selectmode == i)
                {
                    text[(int)i].color = new Color32(136, 136, 255, 255);
                }
                else
                {
                    text[(int)i].color = new Color32(255, 255, 255, 255);
                }
            }
        }
    }

}
