/*
 * Draws LED bar animations into the colour buffer inherited from TapeLedBase, where m_preColors
 * holds 3 bytes per LED, and predicts how many frames each animation lasts. Every drawing method
 * takes an AnimationParamPack and returns true before startFrame. Otherwise it turns currentFrame
 * into a step count by dividing the elapsed frames by waitNextStateFrame. The band methods draw a
 * full-colour head of param1 LEDs with param2 fading LEDs on each side, writing through SetColor
 * with the pack's draw type. They report whether any SetColor call returned true. CalcEndFrame and
 * CalcLightArrivalFrame use the same step arithmetic as the drawing methods.
 */
using UnityEngine;

namespace ChaseGame.System
{
    /// <summary>
    /// Subclasses must allocate m_preColors before any of these methods run, because every length
    /// here comes from m_preColors.Length.
    /// </summary>
    public abstract class TapeLedBarBase : TapeLedBase
    {
        #region 順送り終了フレーム数計算
        /// <summary>
        /// 順送り（折り返し）終了フレーム数計算
        /// </summary>
        public override int CalcEndFrame(AnimationSet animationSet, LedAnimation type)
        {
            // Returns startFrame plus the frames until the band has fully left the bar: (travel
            // distance + param1 - 1 + 2 * param2) steps times waitNextStateFrame, truncated to
            // int. For a 48-LED bar with param1 = 3, param2 = 3 and wait 1, WaveToLeft/Right gives
            // 48 + 2 + 6 = 56 frames. WaveIn/Out uses half the length: 24 + 2 + 6 = 32.
            int barLength = m_preColors.Length / 3;
            int countFrame = animationSet.pack.startFrame;
            if (type == LedAnimation.WaveIn || type == LedAnimation.WaveOut)
            {
                countFrame += (int)((barLength / 2 + (animationSet.pack.param1 - 1) + 2 * animationSet.pack.param2)
                    * animationSet.pack.waitNextStateFrame);
            }
            else if (type == LedAnimation.WaveToLeft || type == LedAnimation.WaveToRight)
            {
                countFrame += (int)((barLength + (animationSet.pack.param1 - 1) + 2 * animationSet.pack.param2)
                    * animationSet.pack.waitNextStateFrame);
            }
            else if (type == LedAnimation.AllLit)
            {
                // AllLit counts param1 + 2 * param2 steps, for example 3 + 6 = 9; any other type
                // counts a single step.
                int paramFrame = animationSet.pack.param1 + animationSet.pack.param2 * 2;
                countFrame += (int)(paramFrame * animationSet.pack.waitNextStateFrame);
            }
            else
            {
                countFrame += (int)animationSet.pack.waitNextStateFrame;
            }
            return countFrame;
        }
        #endregion

        #region 全域点灯に必要なフレーム数計算
        /// <summary>
        /// Frames until the whole bar has been reached. This is the travel distance alone (half the
        /// bar for WaveIn/Out), or param1 + param2 steps for AllLit. With 48 LEDs and wait 2,
        /// WaveToRight gives startFrame + 96.
        /// </summary>
        public override int CalcLightArrivalFrame(AnimationSet animationSet, LedAnimation type)
        {
            int barLength = m_preColors.Length / 3;
            int countFrame = animationSet.pack.startFrame;
            if (type == LedAnimation.WaveIn || type == LedAnimation.WaveOut)
            {
                countFrame += (int)((barLength / 2) * animationSet.pack.waitNextStateFrame);
            }
            else if (type == LedAnimation.WaveToLeft || type == LedAnimation.WaveToRight)
            {
                countFrame += (int)(barLength * animationSet.pack.waitNextStateFrame);
            }
            else if (type == LedAnimation.AllLit)
            {
                int paramFrame = animationSet.pack.param1 + animationSet.pack.param2;
                countFrame += (int)(paramFrame * animationSet.pack.waitNextStateFrame);
            }
            else
            {
                countFrame += (int)animationSet.pack.waitNextStateFrame;
            }
            return countFrame;
        }
        #endregion


        #region 順送りwave
        /// <summary>
        /// 順送りwave（片側）
        /// </summary>
        /// <param name="pack">引数</param>
        public bool ToRightWave(AnimationParamPack pack)
        {
            // The head position matchIndex is the number of whole steps since startFrame minus
            // param2, so the band starts param2 LEDs before index 0 and its leading fade enters
            // first. For example, startFrame 10, wait 2, param2 3 and currentFrame 20 give (10 /
            // 2) - 3 = 2.
            bool changeFlag = false;
            int barLength = m_preColors.Length / 3;
            int param1 = pack.param1;
            int param2 = pack.param2;

            //return処理
            if (pack.currentFrame < pack.startFrame)
            {
                // Before startFrame nothing is drawn, but true is still returned.
                return true;
            }

            //先頭基点
            int matchIndex = (int)((pack.currentFrame - pack.startFrame) / pack.waitNextStateFrame) - param2;

            //トレース部
            for (int i = 1; matchIndex + i < barLength && i <= param2; i++)
            {
                // Leading fade: LED matchIndex + i gets brightness 1 - i / (param2 + 1). With
                // param2 = 3 that is 0.75, 0.5 and 0.25 going forward.
                float traceColor = 1.0f - (1.0f * i / (param2 + 1));
                Color32 color = pack.color;
                // Each channel is scaled and truncated by the byte cast, for example 200 * 0.75 =
                // 150; alpha keeps the pack's value.
                color.r = (byte)(color.r * traceColor);
                color.g = (byte)(color.g * traceColor);
                color.b = (byte)(color.b * traceColor);
                if (SetColor(matchIndex + i, color, pack.drawType))
                {
                    changeFlag = true;
                }
            }

            //先頭部
            if (matchIndex < barLength)
            {
                // The head is skipped once it has passed the last LED.
                if (SetColor(matchIndex, pack.color, pack.drawType))
                {
                    changeFlag = true;
                }
            }

            //パラメータ
            for (int i = 1; 0 <= matchIndex - i && i < param1; i++)
            {
                // Body: param1 - 1 full-colour LEDs behind the head, stopping at index 0.
                if (SetColor(matchIndex - i, pack.color, pack.drawType))
                {
                    changeFlag = true;
                }
            }

            //最後尾部
            for (int i = 1; (0 <= matchIndex - param1 - i + 1) && (i <= param2); i++)
            {
                // Trailing fade: starts at matchIndex - param1, just behind the body, and runs
                // backwards with the same falloff while the index is at least 0.
                float traceColor = 1.0f - (1.0f * i / (param2 + 1));
                Color32 color = pack.color;
                color.r = (byte)(color.r * traceColor);
                color.g = (byte)(color.g * traceColor);
                color.b = (byte)(color.b * traceColor);
                if (SetColor(matchIndex - param1 - i + 1, color, pack.drawType))
                {
                    changeFlag = true;
                }
            }

            // True if any SetColor call this frame returned true.
            return changeFlag;
        }



        /// <summary>
        /// 順送りwave（片側）
        /// </summary>
        /// <param name="pack">引数</param>
        public bool ToLeftWave(AnimationParamPack pack)
        {
            bool changeFlag = false;
            // Here barLength is the last LED index, and each position p is drawn at barLength - p.
            // The band therefore travels from the last LED toward LED 0, and the bounds below use
            // <= to match.
            int barLength = m_preColors.Length / 3 - 1;
            int param1 = pack.param1;
            int param2 = pack.param2;

            //return処理
            if (pack.currentFrame < pack.startFrame)
            {
                return true;
            }

            //先頭基点
            int matchIndex = (int)((pack.currentFrame - pack.startFrame) / pack.waitNextStateFrame) - param2;

            //トレース部
            for (int i = 1; (matchIndex + i <= barLength) && (i <= param2); i++)
            {
                float traceColor = 1.0f - (1.0f * i / (param2 + 1));
                Color32 color = pack.color;
                color.r = (byte)(color.r * traceColor);
                color.g = (byte)(color.g * traceColor);
                color.b = (byte)(color.b * traceColor);
                if (SetColor(barLength - (matchIndex + i), color, pack.drawType))
                {
                    changeFlag = true;
                }
            }

            //先頭部
            if (matchIndex <= barLength)
            {
                if (SetColor(barLength - matchIndex, pack.color, pack.drawType))
                {
                    changeFlag = true;
                }
            }

            //パラメータ
            for (int i = 1; 0 <= matchIndex - i && i < param1; i++)
            {
                if (SetColor(barLength - (matchIndex - i), pack.color, pack.drawType))
                {
                    changeFlag = true;
                }
            }

            //最後尾部
            for (int i = 1; (0 <= matchIndex - param1 - i + 1) && (i <= param2); i++)
            {
                float traceColor = 1.0f - (1.0f * i / (param2 + 1));
                Color32 color = pack.color;
                color.r = (byte)(color.r * traceColor);
                color.g = (byte)(color.g * traceColor);
                color.b = (byte)(color.b * traceColor);
                if (SetColor(barLength - (matchIndex - param1 - i + 1), color, pack.drawType))
                {
                    changeFlag = true;
                }
            }

            return changeFlag;
        }
        #endregion

        #region 両面外進行
        /// <summary>
        /// Mirrored band spreading outward from centerIndex. Distance d from the centre is drawn at
        /// centerIndex + d and at centerIndex - (d + 1), so d = 0 lights 32 and 31, and d = 2
        /// lights 34 and 29. barLength is half the LED count and limits how far d runs.
        /// </summary>
        public bool ToWaveOut(AnimationParamPack pack)
        {
            bool changeFlag = false;
            int barLength = m_preColors.Length / 6;
            int param1 = pack.param1;
            int param2 = pack.param2;
            const int centerIndex = 32;

            //return処理
            if (pack.currentFrame < pack.startFrame)
            {
                return true;
            }

            //先頭基点
            int matchIndex = (int)((pack.currentFrame - pack.startFrame) / pack.waitNextStateFrame) - param2;

            //トレース部
            for (int i = 1; (matchIndex + i < barLength) && (i <= param2); i++)
            {
                float traceColor = 1.0f - (1.0f * i / (param2 + 1));
                Color32 color = pack.color;
                color.r = (byte)(color.r * traceColor);
                color.g = (byte)(color.g * traceColor);
                color.b = (byte)(color.b * traceColor);

                int dataIndex = matchIndex + i;
                bool flag = false;
                // Negative distances, which occur while the band is still entering, are skipped
                // rather than drawn.
                if (dataIndex >= 0)
                {
                    // flag ORs both halves, so a change on either side is enough to report one.
                    flag = SetColor(centerIndex + dataIndex, color, pack.drawType);
                    flag |= SetColor(centerIndex - (dataIndex + 1), color, pack.drawType);
                }
                if (flag)
                {
                    changeFlag = true;
                }
            }

            //先頭部
            if (matchIndex < barLength && matchIndex >= 0)
            {
                bool flag = false;
                if (matchIndex >= 0)
                {
                    flag = SetColor(centerIndex + matchIndex, pack.color, pack.drawType);
                    flag |= SetColor(centerIndex - (matchIndex + 1), pack.color, pack.drawType);
                }
                if (flag)
                {
                    changeFlag = true;
                }
            }

            //パラメータ
            for (int i = 1; 0 <= matchIndex - i && i < param1; i++)
            {
                int dataIndex = matchIndex - i;
                bool flag = false;
                if (dataIndex >= 0)
                {
                    flag = SetColor(centerIndex + dataIndex, pack.color, pack.drawType);
                    flag |= SetColor(centerIndex - (dataIndex + 1), pack.color, pack.drawType);
                }
                if (flag)
                {
                    changeFlag = true;
                }
            }

            //最後尾部
            for (int i = 1; (0 <= matchIndex - param1 - i + 1) && (i <= param2); i++)
            {
                float traceColor = 1.0f - (1.0f * i / (param2 + 1));
                Color32 color = pack.color;
                color.r = (byte)(color.r * traceColor);
                color.g = (byte)(color.g * traceColor);
                color.b = (byte)(color.b * traceColor);

                int dataIndex = matchIndex - param1 - i + 1;
                bool flag = false;
                if (dataIndex >= 0)
                {
                    flag = SetColor(centerIndex + dataIndex, color, pack.drawType);
                    flag |= SetColor(centerIndex - (dataIndex + 1), color, pack.drawType);
                }
                if (flag)
                {
                    changeFlag = true;
                }
            }

            return changeFlag;
        }



        /// <summary>
        /// Mirrored band converging from both ends. Distance d is drawn at d and at intputLength -
        /// d, so d = 0 lights 0 and 63, and d = 5 lights 5 and 58. Every part is limited to 0 &lt;=
        /// d &lt; barLength, which is half the LED count.
        /// </summary>
        public bool ToWaveIn(AnimationParamPack pack)
        {
            bool changeFlag = false;
            int barLength = m_preColors.Length / 6;
            int param1 = pack.param1;
            int param2 = pack.param2;
            int intputLength = 63;

            //return処理
            if (pack.currentFrame < pack.startFrame)
            {
                return true;
            }

            //先頭基点
            int matchIndex = (int)((pack.currentFrame - pack.startFrame) / pack.waitNextStateFrame) - param2;

            //トレース部
            for (int i = 1; (matchIndex + i < barLength) && (i <= param2); i++)
            {
                float traceColor = 1.0f - (1.0f * i / (param2 + 1));
                Color32 color = pack.color;
                color.r = (byte)(color.r * traceColor);
                color.g = (byte)(color.g * traceColor);
                color.b = (byte)(color.b * traceColor);

                int dataIndex = matchIndex + i;
                bool flag = false;
                if (dataIndex >= 0 && dataIndex < barLength)
                {
                    flag = SetColor(dataIndex, color, pack.drawType);
                    flag |= SetColor(intputLength - dataIndex, color, pack.drawType);
                }
                if (flag)
                {
                    changeFlag = true;
                }
            }

            //先頭部
            if (matchIndex >= 0 && matchIndex < barLength)
            {
                bool flag = false;
                if (matchIndex >= 0)
                {
                    flag = SetColor(matchIndex, pack.color, pack.drawType);
                    flag |= SetColor(intputLength - matchIndex, pack.color, pack.drawType);
                }
                if (flag)
                {
                    changeFlag = true;
                }
            }

            //パラメータ
            for (int i = 1; 0 <= matchIndex - i && i < param1; i++)
            {
                int dataIndex = matchIndex - i;
                bool flag = false;
                if (dataIndex >= 0 && dataIndex < barLength)
                {
                    flag = SetColor(dataIndex, pack.color, pack.drawType);
                    flag |= SetColor(intputLength - dataIndex, pack.color, pack.drawType);
                }
                if (flag)
                {
                    changeFlag = true;
                }
            }

            //最後尾部
            for (int i = 1; (0 <= matchIndex - param1 - i + 1) && (i <= param2); i++)
            {
                float traceColor = 1.0f - (1.0f * i / (param2 + 1));
                Color32 color = pack.color;
                color.r = (byte)(color.r * traceColor);
                color.g = (byte)(color.g * traceColor);
                color.b = (byte)(color.b * traceColor);

                int dataIndex = matchIndex - param1 - i + 1;
                bool flag = false;
                if (dataIndex >= 0 && dataIndex < barLength)
                {
                    flag = SetColor(dataIndex, color, pack.drawType);
                    flag |= SetColor(intputLength - dataIndex, color, pack.drawType);
                }
                if (flag)
                {
                    changeFlag = true;
                }
            }

            return changeFlag;
        }
        #endregion


        /// <summary>
        /// Paints every LED with GetRainbow, without checking startFrame. The hue argument advances
        /// by one every waitNextStateFrame frames and wraps after 255 * 6 = 1530 steps. For LED i
        /// the position argument is (param1 + i) / 154, or (param1 + barLength - i) / 154 when
        /// param2 &gt;= 1, which reverses the gradient.
        /// </summary>
        public bool LitRainbow(AnimationParamPack pack)
        {
            bool changeFlag = false;
            int barLength = m_preColors.Length / 3;

            int colorhue = ((int)(pack.currentFrame / pack.waitNextStateFrame) % (255 * 6));
            int dataIndex = pack.param1;
            bool direction = pack.param2 < 1 ? false : true;



            for (int i = 0; i < barLength; i++)
            {
                float index;
                if (direction)
                    index = (1f * (dataIndex + barLength - i) / 154);
                else
                    index = (1f * (i + dataIndex) / 154);

                Color32 currentColor = GetRainbow(index, colorhue);
                
                if (SetColor(i, currentColor, pack.drawType))
                {
                    changeFlag = true;
                }
            }


            // True if SetColor returned true for any LED.
            return changeFlag;
        }

    }



}
