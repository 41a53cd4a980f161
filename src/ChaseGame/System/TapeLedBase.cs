/*
 * Drives one LED tape through a two-buffer scheme. Animations and SetColor write into the staging
 * buffer m_preColors, three bytes per LED in r, g, b order. UpdateColor copies that buffer into
 * m_colors and hands it to UJKIO.SetByteArray for the derived class's OutPutType. Init must run
 * first to create the play list. AddLEDAnimetion then registers animations and raises isProcess.
 * Once started, the PlayAnimation coroutine clears, redraws, advances and pushes every frame until
 * isProcess drops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.System
{
    /// <summary>
    /// LEDテープアニメーションの基底クラス
    /// </summary>
    public abstract class TapeLedBase
    {
        #region 基底クラスのフィールド/プロパティの定義

        /// <summary>LEDの出力先</summary>
        protected abstract ByteArrayOutputType OutPutType { get; }
      
        /// <summary>LEDの合計数</summary>
        public const int LedTotal = 154;

        /// <summary>カラーの状態</summary>
        protected byte[] m_colors;

        /// <summary>削除用</summary>
        protected byte[] m_preColors;

        /// <summary>アニメーション状況を保持するリスト</summary>
        protected List<AnimationSet> m_animationPlayList;

        /// <summary>実行中判定</summary>
        protected bool isProcess = false;

        /// <summary>なんか作業中の判定</summary>
        protected bool isWorking = false;

        #endregion

        #region 基底クラスの公開可能メソッド定義

        /// <summary>カラーの状態をColor32配列形式で返す</summary>
        public Color32[] GetColors()
        {
            // The LED count comes from the staging buffer's length, three bytes per LED; alpha is
            // always set to 255.
            int ledlength = m_preColors.Length / 3;
            Color32[] colors = new Color32[ledlength];

            for (int i = 0; i < ledlength; i++)
            {
                colors[i].r = m_colors[(i * 3) + 0];
                colors[i].g = m_colors[(i * 3) + 1];
                colors[i].b = m_colors[(i * 3) + 2];
                colors[i].a = 255;
            }

            return colors;
        }

        /// <summary>カラーの状態を更新する</summary>
        public void UpdateColor()
        {
            // Copies only as far as the shorter of the two buffers, so a length mismatch cannot
            // index past either array.
            for (int i = 0; i < m_colors.Length && i < m_preColors.Length; i++)
            {
                m_colors[i] = m_preColors[i];
            }
            UJKIO.SetByteArray(OutPutType, m_colors);
        }

        /// <summary>カラーの状態をリセットする</summary>
        public void ResetColors()
        {
            // Clears only the staging buffer; the output buffer keeps the last pushed colours
            // until UpdateColor runs.
            for (int i = 0; i < m_preColors.Length; i++)
            {
                m_preColors[i] = 0;
            }
        }

        /// <summary>各テープLEDに対する色の代入方法の定義</summary>
        public enum SetType
        {
            /// <summary>上書き</summary>
            Overwrite,
            /// <summary>加算</summary>
            Addition,
            /// <summary>一番大きい光量を適応する</summary>
            Or,
            /// <summary>乗算</summary>
            Multiply,
        }

        /// <summary>個別LEDに対する色を設定する</summary>
        protected bool SetColor(int ledIndex, Color32 color, SetType setType = SetType.Overwrite)
        {
            // An index outside 0 to LED count minus 1 leaves the buffer untouched and returns
            // false; an unmatched SetType writes nothing but still returns true.
            int ledlength = m_preColors.Length / 3;

            if (0 <= ledIndex && ledIndex < ledlength)
            {
                switch (setType)
                {
                    case SetType.Overwrite:
                        m_preColors[(ledIndex * 3) + 0] = color.r;
                        m_preColors[(ledIndex * 3) + 1] = color.g;
                        m_preColors[(ledIndex * 3) + 2] = color.b;
                        break;
                    // Scales the existing channel by color/255, e.g. 200 and 128 give 25600/255 =
                    // 100.
                    case SetType.Multiply:
                        m_preColors[(ledIndex * 3) + 0] = CalcByteMultiply(m_preColors[(ledIndex * 3) + 0], color.r);
                        m_preColors[(ledIndex * 3) + 1] = CalcByteMultiply(m_preColors[(ledIndex * 3) + 1], color.g);
                        m_preColors[(ledIndex * 3) + 2] = CalcByteMultiply(m_preColors[(ledIndex * 3) + 2], color.b);
                        break;
                    // Adds per channel with a clamp at 255, e.g. 200 + 100 gives 255.
                    case SetType.Addition:
                        m_preColors[(ledIndex * 3) + 0] = CalcByteAddtion(m_preColors[(ledIndex * 3) + 0], color.r);
                        m_preColors[(ledIndex * 3) + 1] = CalcByteAddtion(m_preColors[(ledIndex * 3) + 1], color.g);
                        m_preColors[(ledIndex * 3) + 2] = CalcByteAddtion(m_preColors[(ledIndex * 3) + 2], color.b);
                        break;
                    // Keeps the larger value per channel, so overlapping animations never dim each
                    // other here.
                    case SetType.Or:
                        m_preColors[(ledIndex * 3) + 0] = (m_preColors[(ledIndex * 3) + 0] > color.r ? m_preColors[(ledIndex * 3) + 0] : color.r);
                        m_preColors[(ledIndex * 3) + 1] = (m_preColors[(ledIndex * 3) + 1] > color.g ? m_preColors[(ledIndex * 3) + 1] : color.g);
                        m_preColors[(ledIndex * 3) + 2] = (m_preColors[(ledIndex * 3) + 2] > color.b ? m_preColors[(ledIndex * 3) + 2] : color.b);
                        break;
                    default:
                        break;
                }
                return true;
            }
            return false;
        }

        /// <summary>実行前にこれよんでねっていう</summary>
        public bool IsReady
        {
            get
            {
                // True once at least one animation is registered and still running.
                return m_animationPlayList.Count > 0;
            }
        }

        /// <summary>アニメーションを終了する</summary>
        public void StopLedAnimation()
        {
            // Dropping isProcess makes PlayAnimation leave its loop on its next pass, then blank
            // the tape and push it.
            isProcess = false;
            m_animationPlayList.Clear();
        }

        /// <summary>LED設定後に周るやつ</summary>
        public IEnumerator PlayAnimation()
        {
            // isWorking keeps a second PlayAnimation from running alongside the first; a later
            // call just ends at once.
            if (!isWorking)
            {
                isWorking = true;
                // If isProcess is false when this starts, no frame is drawn and the tape is
                // blanked, so AddLEDAnimetion should come first.
                while (isProcess)
                {
                    ResetColors();
                    // Walks back to front so RemoveAt does not shift entries not yet visited.
                    // Because the list is sorted by drawType descending, the lowest SetType values
                    // (Overwrite) draw first and Multiply draws last.
                    for (int i = m_animationPlayList.Count - 1; i >= 0; i--)
                    {
                        bool ans = m_animationPlayList[i].action(m_animationPlayList[i].pack);
                        // The entry is copied out, its frame advanced and stored back, so the next
                        // pass sees the new currentFrame.
                        var tmp = m_animationPlayList[i];
                        tmp.pack.currentFrame++;
                        m_animationPlayList[i] = tmp;

                        // An animation that returns false is dropped from the list and is not
                        // called again.
                        if (ans == false)
                        {
                            m_animationPlayList.RemoveAt(i);
                        }
                    }
                    UpdateColor();
                    yield return null;
                }
                ResetColors();
                UpdateColor();
                isWorking = false;
            }
        }
        #endregion

        #region 基底クラスのインスタンスメソッド定義

        /// <summary>LED設定関数登録</summary>
        public int AddLEDAnimetion(AnimationSet animationSet)
        {
            // The returned value comes from the virtual CalcLightArrivalFrame, which is 1 unless a
            // derived class overrides it.
            int ans = this.CalcLightArrivalFrame(animationSet);
            isProcess = true;
            m_animationPlayList.Add(animationSet);
            // Keeps higher drawType values at the front so the back-to-front walk in PlayAnimation
            // layers them last; List.Sort is not stable, so equal drawTypes may swap.
            m_animationPlayList.Sort((x, y) => (int)y.pack.drawType - (int)x.pack.drawType);

            return ans;
        }

        /// <summary>アニメーションの全体の長さを計算する</summary>
        public virtual int CalcEndFrame(AnimationSet animationSet, LedAnimation type = LedAnimation.WaveToDown)
        {
            // デフォルト1フレーム
            return 1;
        }

        /// <summary>光が行って帰ってくるまでにかかるフレーム数を計算する</summary>
        public virtual int CalcLightArrivalFrame(AnimationSet animationSet, LedAnimation type = LedAnimation.WaveToDown)
        {
            // デフォルト1フレーム
            return 1;
        }

        /// <summary>
        /// Adds in int to avoid byte wraparound, then clamps at 255.
        /// </summary>
        protected byte CalcByteAddtion(byte num1, byte num2)
        {
            int ans = 0;
            ans += (int)num1;
            ans += (int)num2;
            if (ans >= 255)
            {
                return 255;
            }
            return (byte)ans;
        }

        /// <summary>
        /// 255 acts as 1.0: 255*255/255 = 255, and any channel times 0 gives 0.
        /// </summary>
        protected byte CalcByteMultiply(byte num1, byte num2)
        {
            return (byte)(num1 * num2 / 255);
        }
        /// <summary>
        /// Only waits: yields once per frame until the summed Time.deltaTime reaches fadeTime
        /// seconds, without touching any colour.
        /// </summary>
        protected IEnumerator FadeIn(float fadeTime = 3)
        {
            float currentTime = 0;
            while (currentTime < fadeTime)
            {
                currentTime += Time.deltaTime;
                yield return null;
            }
        }
        #endregion

        #region 派生クラスのインスタンスメソッドで、基底クラスに記載がないもの
        /// <summary>
        /// Creates only the play list; m_colors and m_preColors are not assigned in this class.
        /// </summary>
        protected void Init()
        {
            m_animationPlayList = new List<AnimationSet>();
        }
    
    
        /// <summary>全体発光アニメーション</summary>
        /// <returns>終了判定</returns>
        public bool LitAll(AnimationParamPack pack)
        {
            // Stays false if no LED accepts a colour, which removes the animation.
            bool isProcessing = false;
            int waitFrame = pack.param1;
            int litFrame = pack.param2;
            float waitNextFrame = pack.waitNextStateFrame;

            int ledlength = m_preColors.Length / 3;
            // 現在のフレーム
            int frame = pack.currentFrame;

            // Before startFrame nothing is drawn, but true keeps the animation in the list.
            if (frame < pack.startFrame)
            {
                return true;
            }

            // Counts steps of waitNextStateFrame frames, which must not be zero.
            int haba = (int)((frame - pack.startFrame) / waitNextFrame);

            float brightness = 0;
            // With litFrame 2 and waitFrame 3, steps 0 and 1 give 0 and 1/3, steps 2 to 5 give 1,
            // steps 6 and 7 give 2/3 and 1/3. From step 8 nothing is drawn and false is returned.
            if (haba < litFrame)
            {
                brightness = 1f * haba / (litFrame + 1);
            }
            else if (litFrame <= haba && haba < litFrame + waitFrame)
            {
                brightness = 1;
            }
            else if (litFrame + waitFrame <= haba && haba <= (litFrame * 2) + waitFrame)
            {
                brightness = 1 - 1f * (haba - (litFrame + waitFrame)) / (litFrame + 1);
            }

            if (haba <= (litFrame * 2) + waitFrame)
            {
                // Scales the pack colour by brightness before blending, so the drawType mode is
                // applied to the dimmed colour.
                Color32 tempColor = pack.color;
                tempColor.r = (byte)(tempColor.r * brightness);
                tempColor.g = (byte)(tempColor.g * brightness);
                tempColor.b = (byte)(tempColor.b * brightness);
   
                for (int i = 0; i < ledlength; i++)
                {
                    if (this.SetColor(i, tempColor, pack.drawType))
                    {
                        isProcessing = true;
                    }
                }
            }

            return isProcessing;
        }

        /// <summary>角度で虹色生成</summary>
        public Color32 GetRainbow(float colorPos, int offset)
        {
            Color32 val = new Color32();
            // Maps the position onto 1530 hue steps (six segments of 255), shifted by offset and
            // wrapped. For example, 0.25 gives 382, so r = 255 - 127 = 128, g = 255 and b = 0.
            colorPos %= 1;
            int calcNum = (int)(1530 * colorPos) + offset;
            calcNum %= 1530;

            // Red holds 255 up to 255, falls to 0 by 510, stays 0 to 1020, then rises again to 255
            // from 1275.
            if (calcNum <= 255)
            {
                val.r = (byte)255;
            }
            else if (255 < calcNum && calcNum < 510)
            {
                val.r = (byte)(255 - (calcNum % 255));
            }
            else if (510 <= calcNum && calcNum <= 1020)
            {
                val.r = (byte)0;
            }
            else if (1020 < calcNum && calcNum < 1275)
            {
                val.r = (byte)(calcNum % 255);
            }
            else if (1275 <= calcNum && calcNum <= 1530)
            {
                val.r = (byte)255;
            }

            // Green rises over 0 to 255, holds 255 to 765, falls to 0 by 1020, then stays 0.
            if (calcNum < 255)
            {
                val.g = (byte)(calcNum % 255);
            }
            else if (255 <= calcNum && calcNum <= 765)
            {
                val.g = (byte)255;
            }
            else if (765 < calcNum && calcNum < 1020)
            {
                val.g = (byte)(255 - (calcNum % 255));
            }
            else if (1020 <= calcNum && calcNum <= 1530)
            {
                val.g = (byte)0;
            }

            // Blue stays 0 to 510, rises to 255 by 765, holds to 1275, then falls back toward 0.
            if (calcNum <= 510)
            {
                val.b = (byte)0;
            }
            else if (510 < calcNum && calcNum < 765)
            {
                val.b = (byte)(calcNum % 255);
            }
            else if (765 <= calcNum && calcNum <= 1275)
            {
                val.b = (byte)255;
            }
            else if (1275 < calcNum && calcNum < 1530)
            {
                val.b = (byte)(255 - (calcNum % 255));
            }

            return val;
        }
        #endregion
    }
}
