/*
 * Runs a keyboard-driven editor for LED animation data with three screens: per-part waves, single
 * waves and multi-wave animations. Start selects the multi screen and launches CoMain. CoMain
 * starts UJKIO and waits until it has finished and the manager's three data sets exist, then runs
 * the coroutine for the current mode. Each screen coroutine shows its own canvas, reads keys once
 * per frame, and edits entries in the manager's lists in place. It returns when A or D changes
 * m_mode, and CoMain then starts the next screen. On every screen, Space previews through
 * LedAnimationManager and S calls SetChangeData(true).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ChaseGame.System
{
    /// <summary>
    /// Reads LedAnimationManager.Instance and GimmickManager.Instance in Start. The inspector must
    /// fill m_canvasObj with one object per Mode, in declaration order, because every screen
    /// indexes it by (int)Mode.
    /// </summary>
    public class LedAnimationSetter : MonoBehaviour
    {
        /// <summary>
        /// Values double as indices into m_canvasObj: Parts 0, Single 1, Multi 2.
        /// </summary>
        private enum Mode
        {
            Parts,
            Single,
            Multi,

        }
        /// <summary>
        /// Current screen; each screen coroutine checks it at the top of its loop to decide when to
        /// exit.
        /// </summary>
        private Mode m_mode;
        private LedAnimationManager m_manager;
        private GimmickManager m_gimmickManager;

        [SerializeField]
        private GameObject[] m_canvasObj;

        [SerializeField]
        private WaveSettingViewer m_partswaveViewer;
        [SerializeField]
        private WaveSettingViewer m_patternwaveViewer;
        [SerializeField]
        private WaveSettingViewer m_animetionwaveViewer;
        


        void Start()
        {
            m_mode = Mode.Multi;
            m_manager = LedAnimationManager.Instance;
            m_gimmickManager = GimmickManager.Instance;


            StartCoroutine(CoMain());
        }
        
        /// <summary>
        /// Polls readiness every frame. Once ready, it yields on the current screen's coroutine, so
        /// that screen runs until it returns, then waits one frame before dispatching again.
        /// </summary>
        IEnumerator CoMain()
        {
            UJKIO.Instance.Startup();
            while (true)
            {
                if (UJKIO.Instance.startupStatus == UJKIO.StartupStatus.Finish && 
                    m_manager.PartsWaves != null && m_manager.WavePatterns != null && m_manager.WaveAnimation != null)
                {
                    switch (m_mode)
                    {
                        case Mode.Parts:
                            yield return CoPartsWaveSetting();
                            break;
                        case Mode.Single:
                            yield return CoSingleWaveSetting();
                            break;
                        case Mode.Multi:
                            yield return CoMultiWaveSetting();
                            break;
                    }
                }
                yield return null;
            }
        }



        /// <summary>
        /// Rows of the parts screen, in the order Up and Down step through them; Max only marks the
        /// wrap point.
        /// </summary>
        public enum PartsSettingMode
        {
            OutPut,
            Index,
            Anime,
            Param1,
            Param2,
            Max
        }

        /// <summary>
        /// Edits wave lists per output part. outputType selects a part's list in
        /// m_manager.PartsWaves.parts, index selects an entry in that list, and partsmode selects
        /// which field Left and Right change.
        /// </summary>
        IEnumerator CoPartsWaveSetting()
        {

            //表示変更
            for (var mode = Mode.Parts; mode <= Mode.Multi; mode++)
            {
                // Shows only the parts canvas and hides the other two.
                if (mode == Mode.Parts)
                {
                    m_canvasObj[(int)mode].SetActive(true);
                }
                else
                {
                    m_canvasObj[(int)mode].SetActive(false);
                }
            }

            PartsSettingMode partsmode = PartsSettingMode.OutPut;

            int index = 0;
            // Starts on the title panel; (int)outputType is used directly as the index into
            // PartsWaves.parts.
            ByteArrayOutputType outputType = ByteArrayOutputType.TapeLED_TitlePanel;

            //リスト追加
            for (int i = m_manager.PartsWaves.parts.Count; i <= 1; i++)
            {
                // Runs for i from the current count up to 1, padding parts to at least two
                // entries, each with one default wave, so parts[0] and parts[1] can be indexed.
                // With 0 entries both are added; with 2 or more none are.
                m_manager.PartsWaves.parts.Add(new PartsWaves());
                PartsWaveDataParam param = new PartsWaveDataParam();
                m_manager.PartsWaves.parts[i].partsWaves.Add(param);
            }

            // waves refers to the manager's live list, so every edit below changes the manager's
            // data directly.
            List<PartsWaveDataParam> waves = m_manager.PartsWaves.parts[(int)outputType].partsWaves;
            m_partswaveViewer.SelectText(partsmode);
            m_partswaveViewer.TextSetting(index, outputType, waves[index]);
            

            // One iteration per frame until a key changes m_mode.
            while (m_mode == Mode.Parts)
            {
                //モード変更
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    // Up moves to the previous row; from OutPut (0) the value goes below zero and
                    // wraps to Param2.
                    partsmode = (PartsSettingMode)(partsmode - 1);
                    if (partsmode < 0)
                    {
                        partsmode = (PartsSettingMode)(PartsSettingMode.Param2);
                    }
                }
                else if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    // Down moves to the next row; reaching Max wraps back to OutPut.
                    partsmode = (PartsSettingMode)(partsmode + 1);
                    if (partsmode >= PartsSettingMode.Max)
                    {
                        partsmode = PartsSettingMode.OutPut;
                    }
                }


                //設定値変更
                switch (partsmode)
                {
                    //ウェーブ番号の変更
                    case PartsSettingMode.Index:
                        // Left lowers the index but not below 0. Right raises it, and when it
                        // steps one past the last entry a default wave is appended, so
                        // waves[index] always exists. For example, with 2 waves, moving index from
                        // 1 to 2 adds a third.
                        if (Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                            index = index - 1;
                            if (index < 0)
                            {             
                                index = 0;
                            }
                            if (index == waves.Count)
                            {
                                waves.Add(new PartsWaveDataParam());
                            }
                        }
                        else if (Input.GetKeyDown(KeyCode.RightArrow))
                        {
                            index = index + 1;
                            if (index == waves.Count)
                            {
                                waves.Add(new PartsWaveDataParam());
                            }
                        }

                        break;


                    //パーツの変更
                    case PartsSettingMode.OutPut:
                        if (Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                            // Left steps back through the two outputs and wraps below zero to the
                            // side panel. Switching output resets index to 0, points waves at that
                            // output's list, and sets its first wave's animation to
                            // GetAnimeDefault.
                            outputType = outputType - 1;
                            if (outputType < 0)
                            {
                                outputType = ByteArrayOutputType.TapeLED_SidePanel;
                            }
                            index = 0;
                            waves = m_manager.PartsWaves.parts[(int)outputType].partsWaves;
                            waves[index].animationType = GetAnimeDefault(outputType);
                        }
                        else if (Input.GetKeyDown(KeyCode.RightArrow))
                        {
                            outputType = outputType + 1;
                            // Right wraps past 1 back to the title panel, with the same reset as
                            // Left.
                            if ((int)outputType > 1)
                            {
                                outputType = ByteArrayOutputType.TapeLED_TitlePanel;
                            }
                            index = 0;
                            waves = m_manager.PartsWaves.parts[(int)outputType].partsWaves;
                            waves[index].animationType = GetAnimeDefault(outputType);
                        }
                        break;

                    //アニメーションの変更
                    case PartsSettingMode.Anime:
                        if (Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                            waves[index].animationType = GetNextAnime(Dict.Preview, outputType, waves[index].animationType);
                        }
                        else if (Input.GetKeyDown(KeyCode.RightArrow))
                        {
                            waves[index].animationType = GetNextAnime(Dict.Next, outputType, waves[index].animationType);
                        }
                        break;
                    //パラメータの値変更
                    case PartsSettingMode.Param1:
                        if (Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                            // param1 and param2 go down by 1 to a floor of 0, and up by 1 with no
                            // ceiling.
                            waves[index].param1 -= 1;
                            if (waves[index].param1 < 0)
                            {
                                waves[index].param1 = 0;
                            }    
                        }
                        else if (Input.GetKeyDown(KeyCode.RightArrow))
                        {
                            waves[index].param1 += 1;
                        }
                        break;
                    case PartsSettingMode.Param2:
                        if (Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                            waves[index].param2 -= 1;
                            if (waves[index].param2 < 0)
                            {
                                waves[index].param2 = 0;
                            }
                        }
                        else if (Input.GetKeyDown(KeyCode.RightArrow))
                        {
                            waves[index].param2 += 1;
                        }
                        break;
                }


                //テキスト変更
                if (Input.anyKeyDown)
                {
                    // The viewer is refreshed only on frames with a key press, after all of that
                    // frame's edits.
                    m_partswaveViewer.SelectText(partsmode);
                    m_partswaveViewer.TextSetting(index, outputType, waves[index]);
                }


                //アニメーション再生
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    // SetChangeData(false) is called before each preview; S calls it with true.
                    m_manager.SetChangeData(false);
                    m_manager.PlayPartsWave(index, outputType);
                }

                //シーン変更
                if (Input.GetKeyDown(KeyCode.A))
                {
                    // The rest of this frame still runs; the loop then ends at its condition check
                    // and CoMain starts the new screen. From here A goes to Multi and D goes to
                    // Single.
                    m_mode = Mode.Multi;
                }
                else if (Input.GetKeyDown(KeyCode.D))
                {
                    m_mode = Mode.Single;
                }
                else if (Input.GetKeyDown(KeyCode.S))
                {
                    m_manager.SetChangeData(true);
                }

                yield return null;
            }

        }

        /// <summary>
        /// Returns AllLit for either output.
        /// </summary>
        LedAnimation GetAnimeDefault(ByteArrayOutputType output)
        {
            return LedAnimation.AllLit;
        }

        private enum Dict
        {
            Next,
            Preview
        }
        LedAnimation GetNextAnime(Dict dict, ByteArrayOutputType type, LedAnimation current)
        {
            return LedAnimation.AllLit;
        }



        /// <summary>
        /// Field rows for the single-wave screen.
        /// </summary>
        public enum WavePatternSettingMode
        {
            Param1,
            Param2,
            OutPut,
            Index,
            Frame,
            Finish,
            Max
        }

       
        

        /// <summary>
        /// Shows the single-wave canvas. Each frame it handles screen switching, S, and a Space
        /// preview of the wave at index through PlaySingleWave.
        /// </summary>
        IEnumerator CoSingleWaveSetting()
        {

            //表示変更
            for (var canvasMode = Mode.Parts; canvasMode <= Mode.Multi; canvasMode++)
            {
                if (canvasMode == Mode.Single)
                {
                    m_canvasObj[(int)canvasMode].SetActive(true);
                }
                else
                {
                    m_canvasObj[(int)canvasMode].SetActive(false);
                }
            }

            var pack = m_manager.PartsWaves;

            int index = 0;
            var mode = WavePatternSettingMode.Param1;

            while (m_mode == Mode.Single)
            {
                //モード変更
                switch (mode)
                {
                    case WavePatternSettingMode.Param1:
                        if (Input.GetKeyDown(KeyCode.RightArrow) && !Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                        }
                        break;
                    case WavePatternSettingMode.Param2:
                        if (Input.GetKeyDown(KeyCode.RightArrow) && !Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                        }
                        break;
                    case WavePatternSettingMode.OutPut:
                        if (Input.GetKeyDown(KeyCode.RightArrow) && !Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                        }
                        break;
                    case WavePatternSettingMode.Index:
                        if (Input.GetKeyDown(KeyCode.RightArrow) && !Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                        }
                        break;
                    case WavePatternSettingMode.Frame:
                        if (Input.GetKeyDown(KeyCode.RightArrow) && !Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                        }
                        break;
                    case WavePatternSettingMode.Finish:
                        if (Input.GetKeyDown(KeyCode.RightArrow) && !Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                        }
                        break;
                }


                //シーン変更
                if (Input.GetKeyDown(KeyCode.A))
                {
                    // From this screen A goes to Parts and D goes to Multi.
                    m_mode = Mode.Parts;
                }
                else if (Input.GetKeyDown(KeyCode.D))
                {
                    m_mode = Mode.Multi;
                }
                else if (Input.GetKeyDown(KeyCode.S))
                {
                    m_manager.SetChangeData(true);
                }


                //確認用
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    m_manager.SetChangeData(false);
                    m_manager.PlaySingleWave(index, new Color32(0, 0, 0, 0), 0.5f, 0);
                }

                yield return null;
            }

        }



        /// <summary>
        /// Rows of the multi screen. Up and Down cycle from Index to Wait_Frame, and Max marks the
        /// wrap point.
        /// </summary>
        public enum WaveAnimationSettingMode
        {

            Index,
            Playspeed,
            Loop,
            All_Wait,
            ListIndex,
            AnimationIndex,
            Color,
            Wait_Frame,
            Max
        }
        /// <summary>
        /// Edits entries of m_manager.WaveAnimation.parts. index picks the entry, mode picks the
        /// field, and Left/Right change it, with keypad 4/6 giving coarse steps. Space previews the
        /// entry by name as an LED animation, or as a gimmick when Left Shift is held.
        /// </summary>
        IEnumerator CoMultiWaveSetting()
        {

            //表示変更
            for (var canvasMode = Mode.Parts; canvasMode <= Mode.Multi; canvasMode++)
            {
                if (canvasMode == Mode.Multi)
                {
                    m_canvasObj[(int)canvasMode].SetActive(true);
                }
                else
                {
                    m_canvasObj[(int)canvasMode].SetActive(false);
                }
            }

            int index = 0;
            List<WaveAnimationDataParam> anime = m_manager.WaveAnimation.parts;
            var mode = WaveAnimationSettingMode.Index;

            // Makes sure anime[0] exists before the first TextSetting call when the list is empty.
            if (index >= anime.Count)
            {
                anime.Add(new WaveAnimationDataParam());
            }

            m_animetionwaveViewer.SelectText(mode);
            m_animetionwaveViewer.TextSetting(index, anime[index], 0);


            while (m_mode == Mode.Multi)
            {
                //モード変更
                if (Input.GetKeyDown(KeyCode.A))
                {
                    // A goes to Single and D goes to Parts; the rest of this frame's input is
                    // still handled before the loop exits.
                    m_mode = Mode.Single;
                }
                else if (Input.GetKeyDown(KeyCode.D))
                {
                    m_mode = Mode.Parts;
                }

                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    mode = mode - 1;
                    if (mode < 0)
                    {
                        mode = WaveAnimationSettingMode.Wait_Frame;
                    }
                }
                else if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    mode = mode + 1;
                    if (mode >= WaveAnimationSettingMode.Max)
                    {
                        mode = WaveAnimationSettingMode.Index;
                    }
                }


                switch (mode)
                {
                    //ウェーブ番号の変更
                    case WaveAnimationSettingMode.Index:
                        // Same growth rule as the parts screen: Right past the last entry appends
                        // a new WaveAnimationDataParam, and Left stops at 0.
                        if (Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                            index = index - 1;
                            if (index < 0)
                            {
                                index = 0;
                            }
                            if (index == anime.Count)
                            {
                                anime.Add(new WaveAnimationDataParam());
                            }
                        }
                        else if (Input.GetKeyDown(KeyCode.RightArrow))
                        {
                            index = index + 1;
                            if (index == anime.Count)
                            {
                                anime.Add(new WaveAnimationDataParam());
                            }
                        }

                        break;

                    
                    case WaveAnimationSettingMode.Playspeed:
                        // Arrows change playSpeed by 0.1 and keypad 4/6 change it by 5, with a
                        // floor of 0.1 and no ceiling. For example, 3.0 minus 5 gives -2.0, which
                        // is raised to 0.1.
                        if (Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                            anime[index].playSpeed -= 0.1f;
                            if (anime[index].playSpeed < 0.1f)
                            {
                                anime[index].playSpeed = 0.1f;
                            }
                        }
                        else if (Input.GetKeyDown(KeyCode.RightArrow))
                        {
                            anime[index].playSpeed += 0.1f;
                        }
                        else if (Input.GetKeyDown(KeyCode.Keypad4))
                        {
                            anime[index].playSpeed -= 5f;
                            if (anime[index].playSpeed < 0.1f)
                            {
                                anime[index].playSpeed = 0.1f;
                            }
                        }
                        else if (Input.GetKeyDown(KeyCode.Keypad6))
                        {
                            anime[index].playSpeed += 5.0f;
                        }
                        break;
                    case WaveAnimationSettingMode.Loop:
                        // Either arrow flips isLoop.
                        if (Input.GetKeyDown(KeyCode.LeftArrow) || (Input.GetKeyDown(KeyCode.RightArrow)))
                        {
                            anime[index].isLoop = !anime[index].isLoop;
                        }
                        break;
                    case WaveAnimationSettingMode.All_Wait:
                        // intervalFrame moves by 1 on the arrows and by 5 on keypad 4/6, never
                        // below 1. For example, 3 minus 5 gives -2, which is clamped to 1.
                        if (Input.GetKeyDown(KeyCode.LeftArrow))
                        {
                            anime[index].intervalFrame -= 1;
                            if (anime[index].intervalFrame < 1)
                            {
                                anime[index].intervalFrame = 1;
                            }
                        }
                        else if (Input.GetKeyDown(KeyCode.RightArrow))
                        {
                            anime[index].intervalFrame += 1;
                        }
                        else if (Input.GetKeyDown(KeyCode.Keypad4))
                        {
                            anime[index].intervalFrame -= 5;
                            if (anime[index].intervalFrame < 1)
                            {
                                anime[index].intervalFrame = 1;
                            }
                        }
                        else if (Input.GetKeyDown(KeyCode.Keypad6))
                        {
                            anime[index].intervalFrame += 5;
                        }
                        break;
                    case WaveAnimationSettingMode.ListIndex:
                        if (Input.GetKeyDown(KeyCode.LeftArrow) && !Input.GetKeyDown(KeyCode.RightArrow))
                        {
                        }
                        break;
                    case WaveAnimationSettingMode.AnimationIndex:
                        if (Input.GetKeyDown(KeyCode.LeftArrow) && !Input.GetKeyDown(KeyCode.RightArrow))
                        {

                        }
                        break;
                    case WaveAnimationSettingMode.Color:
                        if (Input.GetKeyDown(KeyCode.LeftArrow) && !Input.GetKeyDown(KeyCode.RightArrow))
                        {
                        }
                        break;
                    case WaveAnimationSettingMode.Wait_Frame:
                        if (Input.GetKeyDown(KeyCode.LeftArrow) && !Input.GetKeyDown(KeyCode.RightArrow))
                        {
                        }
                        break;
                }

                if (Input.anyKeyDown)
                {
                    m_animetionwaveViewer.SelectText(mode);
                    m_animetionwaveViewer.TextSetting(index, anime[index], 0);
                }


                //確認用
                if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Space))
                {
                    // Scans GimmickPattern values from Demo_Logo while their integer value is
                    // below 31 and plays the first whose name equals the entry's name; if none
                    // matches, nothing plays. The else-if keeps plain Space from also firing on
                    // the same frame.
                    for(GimmickPattern gpattern = GimmickPattern.Demo_Logo; (int)gpattern < 31; gpattern++)
                    {
                        if(gpattern.ToString() == anime[index].name)
                        {
                            GimmickManager.Instance.PlayGimmick(gpattern, null);
                            break;
                        }
                    }
                    
                }
                else if (Input.GetKeyDown(KeyCode.Space))
                {
                    // Plays the entry's name through LedAnimationManager, with true as the second
                    // argument.
                    LedAnimationManager.Instance.PlayLedAnimation(anime[index].name, true);
                }

                //管理用
                if (Input.GetKeyDown(KeyCode.M))
                {
                    // M, N, S, 1, 2 and 3 form one else-if chain, so at most one acts per frame,
                    // with M first. M yields on what StopLedAnimation returns, so no keys are read
                    // until Unity resumes this coroutine.
                    yield return m_manager.StopLedAnimation();
                }
                else if (Input.GetKeyDown(KeyCode.N))
                {
                    m_manager.TerminateLEDAnimation();
                }
                else if (Input.GetKeyDown(KeyCode.S))
                {
                    m_manager.SetChangeData(true);
                }
                else if(Input.GetKeyDown(KeyCode.Alpha1))
                {
                    GimmickManager.Instance.ResetGimmick();
                }
                else if(Input.GetKeyDown(KeyCode.Alpha2))
                {
                    GimmickManager.Instance.StopGimmickControl();
                }
                else if(Input.GetKeyDown(KeyCode.Alpha3))
                {
                    GimmickManager.Instance.StartGimmickControl();
                }


                yield return null;
            }

        }

    }
}
