/*
 * Lazily creates a singleton component in a scene of its own, loads three LED master data assets
 * in Start and then drives tape LED effects on a title panel bar and a side panel bar. A named or
 * numbered entry of the animation list is played by PlayWaveAnimation, run as the single tracked
 * coroutine in m_coroutine. For each step it calls PlaySingleWave and waits a number of frames.
 * PlaySingleWave expands a wave pattern into per-part settings, SetAnimation hands them to the
 * matching bar, and StartAnimation starts both bars' playback coroutines. The play-by-name and
 * wave coroutine paths wait for IsLoadCompleted before reading the loaded data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ChaseGame.System
{
    /**
	 * @brief	テープLEDの演出を管理するスタティック機能.
	 */
    public class LedAnimationManager : MonoBehaviour
    {
        #region Declare

        /// <summary>
        /// Set only by Create and cleared by DestroyAsync or by OnDestroy of the instance it points
        /// to.
        /// </summary>
        private static LedAnimationManager m_instance = null;

        /// <summary>
        /// Scene made by Create to hold the manager object, and the scene DestroyAsync unloads.
        /// </summary>
        private static Scene m_LayerScene;

        /** タイトルパネルのLED制御クラス */
        TapeLedBarTitlePanel ledTitleBar;
        /** サイドパネルのLED制御クラス */
        TapeLedBarSidePanel ledSideBar;
        /// <summary>
        /// The one tracked playback coroutine; every PlayLedAnimation overload stops it before
        /// starting another.
        /// </summary>
        private Coroutine m_coroutine;

        LEDSinglePartsWavePattern m_partsWaves = null;
        LEDWavePattern m_wavePatterns = null;
        LEDAnimationPattern m_animePatterns = null;

        /// <summary>
        /// Copied from the playing entry's isLoop at the start of each PlayWaveAnimation.
        /// </summary>
        private bool _isLoopAnimation = false;
        /// <summary>
        /// Cleared when PlayWaveAnimation starts and set when it leaves its step loop, but not set
        /// if the coroutine is stopped with StopCoroutine.
        /// </summary>
        private bool _isFinishAnimation = false;

        /// <summary>
        /// The operators are kept after loading so that OnDestroy can release the loaded assets.
        /// </summary>
        private ContentsAssetLoadOperator<LEDSinglePartsWavePattern> m_partsOperator = null;
        private ContentsAssetLoadOperator<LEDWavePattern> m_patternOperator = null;
        private ContentsAssetLoadOperator<LEDAnimationPattern> m_animeOperator = null;

        #endregion

        #region Create/Destory

        /** インスタンス取得</br>
         *  'get;' : 外部クラスから呼ぶゲッタ
         */
        public static LedAnimationManager Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed component as null, so
                // access after destruction creates a fresh manager.
                if (m_instance == null)
                {
                    Create();
                }
                return m_instance;
            }
        }

        /** 静的インスタンス作成 */
        private static void Create()
        {
            // Each call creates a new scene and moves a new object into it, so the manager lives
            // apart from the scenes the game loads.
            m_LayerScene = SceneManager.CreateScene("LedLayer");
            var obj = new GameObject("LedManager");
            SceneManager.MoveGameObjectToScene(obj, m_LayerScene);
            m_instance = obj.AddComponent<LedAnimationManager>();
        }
        /** インスタンス破棄 */
        public static IEnumerator DestroyAsync()
        {
            // Unity's bool conversion is false for a destroyed component, so this does nothing
            // when no live instance exists.
            if(m_instance)
            {
                m_instance = null;
                yield return SceneLoader.UnloadSceneAsync(m_LayerScene);
            }
        }
        #endregion
        #region Contorl
        /// <summary>
        /// Returns null until loading has finished, or when type maps to neither panel.
        /// </summary>
        public Color32[] GetColorState(ByteArrayOutputType type)
        {
            if (IsLoadCompleted)
            {
                var led = GetTargetTapeLed(type);
                if (led != null)
                {
                    return led.GetColors();
                }
            }
            return null;
        }
        #endregion
        #region Params

        /// <summary> パーツ毎の浮き上がりパターン情報 </summary>
        public LEDSinglePartsWavePattern PartsWaves
        {
            get { return m_partsWaves; }
            set { m_partsWaves = value; }
        }
        /// <summary> 浮き上がりパターン情報 </summary>
        public LEDWavePattern WavePatterns
        {
            get { return m_wavePatterns; }
            set { m_wavePatterns = value; }
        }
        /// <summary> LEDで表現する模様のパターン情報 </summary>
        public LEDAnimationPattern WaveAnimation
        {
            get { return m_animePatterns; }
            set { m_animePatterns = value; }
        }

        /// <summary>
        /// Set to true only at the end of Start; it gates GetColorState and the playback waits.
        /// </summary>
        public bool IsLoadCompleted { get; set; }

        /// <summary> ループ再生中かどうかを返す </summary>
        public bool IsLoopAnimation { get { return _isLoopAnimation; } }
        /// <summary> 再生中の演出が終了したかどうかを返す </summary>
        public bool IsFinishAnimation { get { return _isFinishAnimation; } }

        #endregion

        /// <summary>
        /// Unity runs Start as a coroutine, and all three loads are requested before it waits on
        /// any of them.
        /// </summary>
        IEnumerator Start()
        {
            IsLoadCompleted = false;

            // コルーチンで読込みを完了させる
            m_partsOperator = ContentsAssetLoader.LoadMasterData<LEDSinglePartsWavePattern>("partsWaveData");
            m_patternOperator = ContentsAssetLoader.LoadMasterData<LEDWavePattern>("WaveData");
            m_animeOperator = ContentsAssetLoader.LoadMasterData<LEDAnimationPattern>("WaveAnimation");
            yield return m_partsOperator;
            yield return m_patternOperator;
            yield return m_animeOperator;

            // 山ごりLEDを上・横ごとに取得しておく
            ledTitleBar = new TapeLedBarTitlePanel();
            ledSideBar = new TapeLedBarSidePanel();

            // ロード終わり次第ロードしたものを代入する
            m_partsWaves = m_partsOperator.resource;
            m_wavePatterns = m_patternOperator.resource;
            m_animePatterns = m_animeOperator.resource;

            IsLoadCompleted = true;
        }

        /// <summary>
        /// The static reference is cleared only if it still points to this object, so a newer
        /// instance is not dropped.
        /// </summary>
        private void OnDestroy()
        {
            // 消されるときリソースの解放を入れてく
            if (m_partsOperator != null) { m_partsOperator.Release(); m_partsOperator = null; }
            if (m_patternOperator != null) { m_patternOperator.Release(); m_patternOperator = null; }
            if (m_animeOperator != null) { m_animeOperator.Release(); m_animeOperator = null; }
            if (m_instance == this) m_instance = null;
        }
        
        public void SetChangeData(bool isSave=false)
        {
        }
        // 引数の名前の模様を再生する
        public void PlayLedAnimation(GimmickPattern index, bool suddenStop=true)
        {
            // The enum value's name must equal an entry's name in the animation list.
            PlayLedAnimation(index.ToString(),suddenStop);
        }
        // 番号指定で模様を再生する
        public void PlayLedAnimation(int index, bool suddenStop = true)
        {
            // The index is not range-checked here; PlayWaveAnimation indexes the list directly.
            if (m_coroutine != null)
                StopCoroutine(m_coroutine);
            m_coroutine = StartCoroutine(PlayWaveAnimation(index,suddenStop));
        }
        // 名前指定で模様を再生する
        public void PlayLedAnimation(string animationName, bool suddenStop = true)
        {
            if (m_coroutine != null)
                StopCoroutine(m_coroutine);

            // ロード完了前は読込み完了を待ってから名前を解決する
            if (IsLoadCompleted == false)
            {
                m_coroutine = StartCoroutine(PlayLedAnimationAfterLoad(animationName, suddenStop));
                return;
            }

            // Linear search where the first entry with a matching name wins; an unknown name
            // starts nothing, after the previous playback has already been stopped.
            int number = -1;
            for (int i = 0; i < m_animePatterns.parts.Count; i++)
            {
                if (m_animePatterns.parts[i].name == animationName)
                {
                    number = i;
                    break;
                }
            }
            if (number != -1)
                m_coroutine = StartCoroutine(PlayWaveAnimation(number,suddenStop));
        }

        // ロード完了を待ってから名前指定で模様を再生する
        private IEnumerator PlayLedAnimationAfterLoad(string animationName, bool suddenStop)
        {
            // The wave coroutine is run nested inside this one, so stopping m_coroutine, which
            // tracks this coroutine, stops it too.
            yield return new WaitUntil(() => { return IsLoadCompleted; });
            for (int i = 0; i < m_animePatterns.parts.Count; i++)
            {
                if (m_animePatterns.parts[i].name == animationName)
                {
                    yield return PlayWaveAnimation(i, suddenStop);
                    break;
                }
            }
        }

        // LED演出を終了させる
        public IEnumerator StopLedAnimation()
        {
            // The step loop sees the flag only after its current frame wait; the yield then lets
            // the caller wait until the tracked coroutine ends, or one frame when none is tracked.
            m_coroutineEnd = true;
            yield return m_coroutine;
        }
        /// <summary>
        /// Set by StopLedAnimation and TerminateLEDAnimation, and cleared by PlayWaveAnimation once
        /// any sudden stop is done.
        /// </summary>
        bool m_coroutineEnd;  // 終了フラグ

        // LED演出を即終了させる
        public void TerminateLEDAnimation()
        {
            // Unlike StopLedAnimation, this also stops the animations already running on both bars
            // at once.
            m_coroutineEnd = true;
            if (ledTitleBar != null) ledTitleBar.StopLedAnimation();
            if (ledSideBar != null) ledSideBar.StopLedAnimation();
        }

        //演出再生
        public IEnumerator PlayWaveAnimation(int waveIndex, bool suddenStop = true)
        {
            // リセット
            _isFinishAnimation = false;

            // ロード完了まで待機
            if (IsLoadCompleted == false)
            {
                yield return new WaitUntil(() => { return IsLoadCompleted; });
            }

            // TerminateLEDAnimation sets m_coroutineEnd, so the flag must be cleared after this
            // call or the step loop would never run.
            if (suddenStop)
                TerminateLEDAnimation();
            
            m_coroutineEnd = false;
            WaveAnimationDataParam waveAnime = m_animePatterns.parts[waveIndex];
            List<WavePatternDataParam> wavePattern = waveAnime.pattern;
            _isLoopAnimation = waveAnime.isLoop;
            // Pre-plays waves that should already be on screen, walking backwards from
            // alreadySpawn mod count with growing offsets. Example: count 3, alreadySpawn 4,
            // interval 10, no waitFrame: indexes 1, 0, 2, 1 at frames 10, 20, 30, 40.
            if (wavePattern.Count > 0 && waveAnime.alreadySpawn > 0)    // 出現済み分もやる
            {
                int number = waveAnime.alreadySpawn % wavePattern.Count;    // 現在の模様配列位置
                int frame = 0;
                for (int i = 1; i <= waveAnime.alreadySpawn; i++)
                {
                    if (number < 0)
                    {
                        number = wavePattern.Count - 1;
                    }
                    frame += (wavePattern[number].waitFrame > 0) ? wavePattern[number].waitFrame : waveAnime.intervalFrame;
                    PlaySingleWave(wavePattern[number].index, wavePattern[number].color, waveAnime.playSpeed, frame);
                    number -= 1;
                }
            }
            // Each pass plays every step with offset 0, then waits the step's waitFrame or else
            // intervalFrame; a non-looping entry makes one pass, and a looping one waits one extra
            // frame between passes.
            while (!m_coroutineEnd)
            {
                for (int i = 0; i < wavePattern.Count; i++)
                {
                    PlaySingleWave(wavePattern[i].index, wavePattern[i].color, waveAnime.playSpeed, 0);
                    if (wavePattern[i].waitFrame > 0)
                    {
                        yield return WaitFrame(wavePattern[i].waitFrame);
                    }
                    else
                    {
                        yield return WaitFrame(waveAnime.intervalFrame);
                    }
                    if (m_coroutineEnd == true) break;
                }
                if (waveAnime.isLoop == false) break;
                yield return null;
            }

            // 終了したとみなす
            _isFinishAnimation = true;
        }

        /// <summary>
        /// Yields null waitFrame times, so it waits that many frames; zero or a negative value
        /// returns without waiting.
        /// </summary>
        IEnumerator WaitFrame(int waitFrame = 1)
        {
            int frame = 0;
            while (frame < waitFrame)
            {
                frame++;
                yield return null;
            }
        }

        /// LEDの浮き上がりアニメーション単体の再生 パターン指定
        public void PlaySingleWave(int waveIndex, Color32 setColor,float finishTimeRate,int offsetFrame=0)
        {
            // Indexes past the end of the pattern list are ignored.
            if (waveIndex >= m_wavePatterns.pattern.Count)
                return;

            // 全体から[waveIndex]番目を指定
            var wavePattern  = m_wavePatterns.pattern[waveIndex];
            var waveParts = wavePattern.wavesIndex;
            // One param object is reused for every part, so values set for one part, notably
            // startFrame, carry into the next part.
            AnimationSet param = new AnimationSet();

            TapeLedBase led = null;

            param.pack.startFrame = 0;       // 開始時間は「案外決まってない」とのこと
            for (int i = 0; i < waveParts.Count; ++i)
            {
                //パーツ
                var part = PartsWaves.parts[(int)waveParts[i].typeIndex].partsWaves[waveParts[i].index];
                led = GetTargetTapeLed(waveParts[i].typeIndex);

                if (led != null)
                {
                    // 指定色、なければ設定されている色を利用
                    if (setColor.r == 0 && setColor.g == 0 && setColor.b == 0)
                        param.pack.color = wavePattern.color;
                    else
                        param.pack.color = setColor;
                    // A nonzero pattern value overrides the part's value.
                    param.pack.param1 = wavePattern.param1 != 0 ? wavePattern.param1 : part.param1;
                    param.pack.param2 = wavePattern.param2 != 0 ? wavePattern.param2 : part.param2;
                    param.pack.drawType = wavePattern.drawType;
                    param.pack.currentFrame = offsetFrame;  // 現在の演出再生位置

                    // 速度調整
                    if (finishTimeRate < 0.01f)
                        finishTimeRate = 1.0f;
                    param.pack.waitNextStateFrame = waveParts[i].waitNext / finishTimeRate;      //演出速度適応

                    SetAnimation(waveParts[i].typeIndex, part.animationType, param);
                    // Computed after this part is queued, so later parts start when this part's
                    // light arrives.
                    if (waveParts[i].isWaitArrive)
                    {
                        param.pack.startFrame = led.CalcLightArrivalFrame(param, part.animationType);
                    }
                }
            }

            // Both bars are started even when only one received animations.
            StartAnimation();
        }

        //演出再生
        public void PlayPartsWave(int waveIndex, ByteArrayOutputType type)
        {
            // The output type cast to int selects the part list; an out-of-range waveIndex does
            // nothing.
            var waveParts = PartsWaves.parts[(int)type].partsWaves;

            if (0 <= waveIndex && waveIndex < waveParts.Count)
            {
                PartsWaveDataParam waveParam = waveParts[waveIndex];
                AnimationSet param = new AnimationSet();
                // Parts played on their own always use white.
                param.pack = new AnimationParamPack(new Color32(255, 255, 255, 255));
                param.pack.param1 = waveParam.param1;
                param.pack.param2 = waveParam.param2;

                SetAnimation(type, waveParam.animationType, param);

                StartAnimation();
            }
        }

        //演出スタート
        private void StartAnimation()
        {
            // Both bars play in parallel as separate coroutines on this component.
            StartCoroutine(ledTitleBar.PlayAnimation());
            StartCoroutine(ledSideBar.PlayAnimation());
        }

        /** 演出情報のセット */
        private void SetAnimation(ByteArrayOutputType output, LedAnimation anime, AnimationSet set)
        {
            TapeLedBase led = GetTargetTapeLed(output);
            if (led == null) return;

            // An animation type not listed in the switch is still queued, with a null action.
            set.action = null;
            if (output == ByteArrayOutputType.TapeLED_TitlePanel || output == ByteArrayOutputType.TapeLED_SidePanel)
            {
                TapeLedBarBase barLed = (TapeLedBarBase)led;
                switch (anime)
                {
                    case LedAnimation.WaveIn:
                        set.action = barLed.ToWaveIn;
                        break;
                    case LedAnimation.WaveOut:
                        set.action = barLed.ToWaveOut;
                        break;
                    case LedAnimation.WaveToLeft:
                        set.action = barLed.ToLeftWave;
                        break;
                    case LedAnimation.WaveToRight:
                        set.action = barLed.ToRightWave;
                        break;
                    case LedAnimation.AllLit:
                        set.action = barLed.LitAll;
                        break;
                    case LedAnimation.AllRainbow:
                        set.action = barLed.LitRainbow;
                        break;
                }
            }

            led.AddLEDAnimetion(set);
        }

        /**
         * @brief	出力先に対応するテープLEDの取得.
         * @param 	outPut : 出力先.
         * @return	対応するテープLED. なければnull.
         */
        private TapeLedBase GetTargetTapeLed(ByteArrayOutputType outPut)
        {
            // Only the two tape LED panels have bars; every other output gives null.
            switch (outPut)
            {
                case ByteArrayOutputType.TapeLED_TitlePanel: return ledTitleBar;
                case ByteArrayOutputType.TapeLED_SidePanel: return ledSideBar;
            }
            return null;
        }

    }
}
