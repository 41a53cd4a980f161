/*
 * Edits sound settings and runs speaker checks. Three working values in options cover main volume,
 * attract-mode volume and headphone volume; only the first two are read from and saved to
 * CabinetManager.Sound.Data. Headphone volume starts at 13 and is left out of IsModification and
 * OnSave. Selecting a menu item starts its audio: a scale or phase coroutine, or the test BGM for
 * a volume item; deselecting it stops that audio. The AmpVolume output is 0 except while a
 * headphone item is selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TestModeSkeleton.CabinetDef;
using TestModeSkeleton.TestModeExtensions;

namespace TestModeSkeleton
{
    /// <summary>
    /// テスト画面 - サウンド設定
    /// </summary>
    public class SoundOptions : TestModeBase
    {
        /// <summary>
        /// テスト画面で使用するBGMラベル
        /// </summary>
        static readonly string BGM_LABEL = "BGM_STAGE1_H1";
        
        [Serializable]
        class SliderSet
        {
            public Slider slider;

            public Image fillArea;
            public Text text;
        }

        /// <summary>
        /// スケールチェック
        /// </summary>
        [SerializeField, Tooltip("スケールチェック")]
        Text scaleCheckText;

        /// <summary>
        /// フェーズチェック
        /// </summary>
        [SerializeField, Tooltip("フェーズチェック")]
        Text phaseCheckText;

        /// <summary>
        /// サウンドボリューム
        /// </summary>
        [SerializeField, Tooltip("サウンドボリューム")]
        SliderSet volumeSlider;

        /// <summary>
        /// ヘッドフォンスケールチェック
        /// </summary>
        [SerializeField, Tooltip("ヘッドフォンスケールチェック")]
        Text headPhoneScaleCheckText;

        /// <summary>
        /// ヘッドフォンボリューム
        /// </summary>
        [SerializeField, Tooltip("ヘッドフォンボリューム")]
        SliderSet headPhoneVolumeSlider;

        /// <summary>
        /// アトラクトモード
        /// </summary>
        [SerializeField, Tooltip("アトラクトモード")]
        Text attactModeText;

        /// <summary>
        /// Handles to the running check coroutines, kept so OnChangeMenuOff can stop them.
        /// </summary>
        Coroutine scaleCheckCoroutine;
        Coroutine phaseCheckCoroutine;

        // サービスボタンがセットされているか
        TestModeInput.SwitchingOperation serviceButton = new TestModeInput.SwitchingOperation(TestModeInput.Key.Service);

        Dictionary<string, TestModeValue> options = new Dictionary<string, TestModeValue>()
        {
            {
                "Volume",
                new TestModeValue(
                    SoundOptionsDef.SoundVolumeSetting,
                    false)
            },
            {
                "Attract",
                new TestModeValue(
                    SoundOptionsDef.SoundVolumeInAttractModeSetting,
                    false,
                    TestModeValue.TextColorType.Default,
                    n => string.Format("{0}%", n))
            },
            {
                "HeadPhoneVolume",
                new TestModeValue(
                    SoundOptionsDef.HeadPhoneVolumeSetting,
                    false,
                    TestModeValue.TextColorType.OnlyWhite)
            },
        };

        #region TestModeBaseの実装
        protected override string TitleName { get { return "<l>SOUND OPTIONS</l>"; } }
        IEnumerator Start()
        {
            // Volume and headphone values drive a text, a slider and its fill image; Attract
            // drives only a text.
            options["Volume"].Set(CabinetManager.Sound.Data.SoundVolume, volumeSlider.text, volumeSlider.slider, volumeSlider.fillArea);
            options["Attract"].Set(CabinetManager.Sound.Data.SoundVolumeInAttractMode, attactModeText);
            // Headphone volume is not read from saved data; it starts at 13 here and is forced
            // back to 13 on every selection change.
            options["HeadPhoneVolume"].Set(13, headPhoneVolumeSlider.text, headPhoneVolumeSlider.slider, headPhoneVolumeSlider.fillArea);

            scaleCheckText.gameObject.SetActive(false);
            phaseCheckText.gameObject.SetActive(false);
            headPhoneScaleCheckText.gameObject.SetActive(false);

            // Loaded here and released in OnBeforeUnload using the same label and kind.
            UJKAudio.LoadBgm(BGM_LABEL, () => UnityEngine.Debug.Log("bgm load finish"));
            UJKAudio.LoadSfx(UJKAudio.SfxKind.Testmode, () => UnityEngine.Debug.Log("sfx load finish"));

            // ヘッドフォンのボリュームを0にしておく
            UJKIO.SetInt(IntOutputType.AmpVolume, 0);
            StartOrResumeMainCoroutine();

            yield break;
        }
        protected override System.Collections.IEnumerator OnBeforeUnload()
        {
            UJKAudio.UnloadBgm(BGM_LABEL, () => UnityEngine.Debug.Log("bgm unload finish"));
            UJKAudio.UnloadSfx(UJKAudio.SfxKind.Testmode, () => UnityEngine.Debug.Log("sfx unload finish"));

            UJKIO.SetInt(IntOutputType.AmpVolume, 0);
            yield break;
        }

        protected override void OnUpdate(TestModeMenuElement element)
        {
            // 音量変更の処理
            if (element.Event == "Volume" || element.Event == "HeadPhoneVolume" || element.Event == "Attract")
            {
                // IsRepeat lets a held left or right key keep stepping. When both directions are
                // active, up wins, because isUp is what gets passed to Change.
                bool isUp = SingletonBehaviour<TestModeInput>.Instance.IsRepeat(TestModeInput.Key.Right) || serviceButton.IsAdd();
                bool isDown = SingletonBehaviour<TestModeInput>.Instance.IsRepeat(TestModeInput.Key.Left) || serviceButton.IsSub();
                if ((isUp || isDown)
                    && options[element.Event].Change(isUp))
                {
                    // Reached only when Change returns true. Headphone volume goes straight to the
                    // AmpVolume output, while main and attract volumes go through UpdateVolume.
                    if (element.Event == "HeadPhoneVolume")
                    {
                        UJKIO.SetInt(IntOutputType.AmpVolume, options["HeadPhoneVolume"].Current);
                    }
                    else
                    {
                        UpdateVolume(element);
                    }
                }
            }
            else if (SingletonBehaviour<TestModeInput>.Instance.IsAddValue() || SingletonBehaviour<TestModeInput>.Instance.IsSubValue())
            {
                // Other menu items that have a working value use the generic add and subtract
                // inputs.
                if (options.ContainsKey(element.Event))
                    options[element.Event].Change(SingletonBehaviour<TestModeInput>.Instance.IsAddValue());
            }

            // サービスボタンのログ取り
            serviceButton.Update();
        }
        void UpdateVolume(TestModeMenuElement element)
        {
            // The second argument is the attract volume only while Attract is selected, otherwise
            // 100. For example, with main volume 8 and attract 50, Attract calls SetVolume(8, 50)
            // and Volume calls SetVolume(8, 100).
            int volume = element.Event == "Attract" ? options["Attract"].Current : 100;
            UJKAudio.SetVolume(options["Volume"].Current, volume);
        }
        protected override void OnChangeMenuOn(TestModeMenuElement element)
        {
            // Set true for the headphone scale check and headphone volume items; after the switch
            // it decides what AmpVolume receives.
            bool isHeadPhone = false;
            switch (element.Event)
            {
                case "ScaleCheck":
                case "HeadPhoneScaleCheck":
                    {
                        bool isHeadPhoneScaleCheck = element.Event == "HeadPhoneScaleCheck";
                        isHeadPhone = isHeadPhoneScaleCheck;
                        UJKAudio.StopAll();

                        Text text = isHeadPhoneScaleCheck ? headPhoneScaleCheckText : scaleCheckText;
                        text.gameObject.SetActive(true);

                        // Each step lasts 0.75 seconds and alternates LEFT and RIGHT on the chosen
                        // text.
                        scaleCheckCoroutine = StartCoroutine(CoScaleCheck(0.75f, text));

                        help.Set(TestModeHelp.HelpType.Select);
                    }
                    break;
                case "PhaseCheck":
                    UJKAudio.StopAll();
                    phaseCheckText.gameObject.SetActive(true);
                    // Each phase sound plays for two seconds, alternating normal and reversed.
                    phaseCheckCoroutine = StartCoroutine(CoPhaseCheck(2.0f));
                    help.Set(TestModeHelp.HelpType.Select);
                    break;
                case "Volume":
                case "Attract":
                case "HeadPhoneVolume":
                    UpdateVolume(element);
                    // The BGM plays at the volume just applied, so later steps change what is
                    // heard.
                    UJKAudio.PlayBgm(BGM_LABEL);
                    isHeadPhone = element.Event == "HeadPhoneVolume";
                    help.Set(TestModeHelp.HelpType.SelectChange);
                    break;
                default:
                    // Any other item stops all audio and shows the execute help.
                    UJKAudio.StopAll();
                    help.Set(TestModeHelp.HelpType.SelectExecute);
                    break;
            }

            // Headphone volume resets to 13 on every selection change; AmpVolume follows it only
            // for a headphone item and is otherwise set to 0.
            if (isHeadPhone)
            {
                options["HeadPhoneVolume"].ForcedChange(13);
                UJKIO.SetInt(IntOutputType.AmpVolume, options["HeadPhoneVolume"].Current);
            }
            else
            {
                options["HeadPhoneVolume"].ForcedChange(13);
                UJKIO.SetInt(IntOutputType.AmpVolume, 0);
            }

            // サービスボタンログをリセット
            serviceButton.Reset();
        }

        protected override void OnChangeMenuOff(TestModeMenuElement element)
        {
            switch (element.Event)
            {
                case "ScaleCheck":
                case "HeadPhoneScaleCheck":
                    // Stops the coroutine started for the item being left, then all audio, so no
                    // check keeps sounding off-menu.
                    StopCoroutine(ref scaleCheckCoroutine);
                    UJKAudio.StopAll();
                    // Both scale texts are hidden, whichever of the two scale items was left.
                    scaleCheckText.gameObject.SetActive(false);
                    headPhoneScaleCheckText.gameObject.SetActive(false);
                    break;
                case "PhaseCheck":
                    StopCoroutine(ref phaseCheckCoroutine);
                    UJKAudio.StopAll();
                    phaseCheckText.gameObject.SetActive(false);
                    break;
                case "HeadPhoneVolume":
                    // Restores 13 and sets AmpVolume to 0, matching the non-headphone branch of
                    // OnChangeMenuOn.
                    options[element.Event].ForcedChange(13);
                    UJKIO.SetInt(IntOutputType.AmpVolume, 0);
                    break;
            }
        }
        protected override void OnFactorySettings(TestModeMenuElement element)
        {
            // Resets all three working values, headphone volume included, to their defaults.
            options.Values.ToList().ForEach(v => v.ToDefault());
        }
        protected override void OnSave()
        {
            CabinetManager.Sound.Data.SoundVolume = options["Volume"].Current;
            CabinetManager.Sound.Data.SoundVolumeInAttractMode = options["Attract"].Current;
            CabinetManager.Sound.Save();
        }
        protected override bool IsModification()
        {
            // Headphone volume is excluded, so changing only it never counts as a modification.
            return options.Where(p => p.Key != "HeadPhoneVolume").Any(p => p.Value.IsModification);
        }
        #endregion

        IEnumerator CoScaleCheck(float seconds, Text text)
        {
            string[] labels = new string[]
            {
                "SFX_SCALE1",
                "SFX_SCALE2",
                "SFX_SCALE3",
                "SFX_SCALE4",
                "SFX_SCALE5",
                "SFX_SCALE6",
                "SFX_SCALE7",
                "SFX_SCALE8",
            };

            // idx is shared by both calls in the loop, so with eight labels LEFT plays scales 1,
            // 3, 5 and 7 and RIGHT plays 2, 4, 6 and 8 before wrapping.
            int idx = 0;
            Action play = () =>
            {
                UJKAudio.PlaySfx(labels[idx]);
                idx++;
                if (idx >= labels.Length) idx = 0;
            };

            // Loops until OnChangeMenuOff stops it.
            while (true)
            {
                // "LEFT" .... 左スピーカーにスケール音
                play();
                text.SetLocalizedText("<l>LEFT</l>");
                yield return new WaitForSeconds(seconds);

                // "RIGHT" .... 右スピーカーにスケール音
                play();
                text.SetLocalizedText("<l>RIGHT</l>");
                yield return new WaitForSeconds(seconds);
            }
        }
        IEnumerator CoPhaseCheck(float seconds)
        {
            // One WaitForSeconds instance is reused for every wait.
            var wait = new WaitForSeconds(seconds);

            while (true)
            {
                // "LOUD" .... LR位相逆で再生
                int id = UJKAudio.PlaySfx("SFX_PHASE_NORMAL");
                phaseCheckText.SetLocalizedText("<l>LOUD</l>");
                yield return wait;
                // Each sound is stopped through the id PlaySfx returned before the next starts, so
                // the two never overlap.
                UJKAudio.Stop(id);

                // "SOFT" .... LR位相順で再生
                id = UJKAudio.PlaySfx("SFX_PHASE_REVERSE");
                phaseCheckText.SetLocalizedText("<l>SOFT</l>");
                yield return wait;
                UJKAudio.Stop(id);
            }
        }
    }
}
