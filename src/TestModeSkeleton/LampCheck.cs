/*
 * Drives a lamp test screen that lights the title-panel and side-panel tape LEDs, the card-reader
 * LED and the special-button lamp, and mirrors each state in on-screen labels. OnChangeMenuOn
 * lights the chosen lamp or starts the CoAutoCheck cycle, OnChangeMenuOff turns the same lamp off
 * or stops the cycle, and OnUpdate steps a selected panel through single-LED and reduced-power
 * settings. Tape LED colors are written into the shared tape_led_data buffer and sent with
 * UJKIO.SetByteArray, while the card reader gets its own three-byte array. The tapeLedMode step
 * counter is reset on every selection and read by OnUpdate. OnDestroy switches every lamp off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TestModeSkeleton
{
	/// <summary>
	///   ランプの点灯状態の確認を行うテストコンテンツです。
	///   カードリーダー、サイドパネル、タイトルパネル、スペシャルボタン が対象です。
	/// </summary>
	public class LampCheck : TestModeBase
	{
		/// <summary>
		///   点灯色
		/// </summary>
		private enum LampPattern
		{
			/// <summary>
			///   赤
			/// </summary>
			Red,
			/// <summary>
			///   緑
			/// </summary>
			Green,
			/// <summary>
			///   青
			/// </summary>
			Blue,
			/// <summary>
			///   白
			/// </summary>
			White,
			/// <summary>
			///   消灯
			/// </summary>
			Off,
			/// <summary>
			///   全部
			/// </summary>
			All,
		}

		#region 表示用テキスト
		/// <summary>
		///   タイトルパネル(R)
		/// </summary>
		[SerializeField, Tooltip("タイトルパネル(R)")]
		private Text titlePanelRText;
		/// <summary>
		///   タイトルパネル(G)
		/// </summary>
		[SerializeField, Tooltip("タイトルパネル(G)")]
		private Text titlePanelGText;
		/// <summary>
		///   タイトルパネル(B)
		/// </summary>
		[SerializeField, Tooltip("タイトルパネル(B)")]
		private Text titlePanelBText;
		/// <summary>
		///   タイトルパネル(W)
		/// </summary>
		[SerializeField, Tooltip("タイトルパネル(W)")]
		private Text titlePanelWText;

		/// <summary>
		///   サイドパネル(R)
		/// </summary>
		[SerializeField, Tooltip("サイドパネル(R)")]
		private Text sidePanelRText;
		/// <summary>
		///   サイドパネル(G)
		/// </summary>
		[SerializeField, Tooltip("サイドパネル(G)")]
		private Text sidePanelGText;
		/// <summary>
		///   サイドパネル(B)
		/// </summary>
		[SerializeField, Tooltip("サイドパネル(B)")]
		private Text sidePanelBText;
		/// <summary>
		///   サイドパネルギミックK(W)
		/// </summary>
		[SerializeField, Tooltip("サイドパネルギミックK(W)")]
		private Text sidePanelWText;

		/// <summary>
		///   カードリーダー(R)
		/// </summary>
		[SerializeField, Tooltip("カードリーダー(R)")]
		private Text cardReaderRText;
		/// <summary>
		///   カードリーダー(G)
		/// </summary>
		[SerializeField, Tooltip("カードリーダー(G)")]
		private Text cardReaderGText;
		/// <summary>
		///   カードリーダー(B)
		/// </summary>
		[SerializeField, Tooltip("カードリーダー(B)")]
		private Text cardReaderBText;
		/// <summary>
		///   カードリーダー(W)
		/// </summary>
		[SerializeField, Tooltip("カードリーダー(W)")]
		private Text cardReaderWText;
		#endregion

		/// <summary>
		///   SPECIALボタンランプチェック
		/// </summary>
		[SerializeField, Tooltip("SPECIALボタンランプチェック")]
		private Text specialLampText;

		protected override string TitleName
		{
			get { return "<l>LAMP CHECK</l>"; }
		}

		/// <summary>
		/// Handle of the running CoAutoCheck coroutine, kept so that deselecting the "Auto" item
		/// can stop it.
		/// </summary>
		private Coroutine coAuto;
        /// <summary>
        /// Step position used by OnUpdate: -1 means all LEDs at full power, 0 up to the LED count
        /// minus 1 picks a single LED, and higher values pick a reduced power for every LED; for
        /// the 48-LED title panel the range is -1 to 78.
        /// </summary>
        private int tapeLedMode;

		/// <summary>
		///   初期化処理
		/// </summary>
		private IEnumerator Start()
		{
			help.Set(TestModeHelp.HelpType.SelectExit);

			//元のメニューを復元する(初めて呼ばれた時は何もしない)
			StartOrResumeMainCoroutine();

			// Stays on this screen until the exit input is seen; switching the lamps off is left
			// to OnDestroy.
			yield return new WaitUntil(() => TestModeInput.Instance.IsMenuExit());
			Exit();
		}

		/// <summary>
		///   終了処理 テスト終了の為、ランプの消灯制御を呼ぶ。
		/// </summary>
		private void OnDestroy()
		{
			// Switches every lamp and its label off so nothing stays lit once the test ends.
			SetAllLamps(false);
			base.OnDestroy();
		}

		/// <summary>
		///   選択状態となった時に呼ばれる
		/// </summary>
		/// <param name="element">現在選んでいるメニュー要素</param>
		/// <remarks>
		///   各ランプの ON/OFF を制御する
		/// </remarks>
		protected override void OnChangeMenuOn(TestModeMenuElement element)
        {
            // Restarts stepping, so the first Right or Service press on a panel item selects LED 0
            // (shown as IDX:1) and the first Left press wraps to the last power step (POW:30).
            tapeLedMode = -1;

            // Only the tape panel items react to left and right in OnUpdate, so only they get the
            // help text that includes the change action.
            if (element.Event.StartsWith("TitlePanel") || element.Event.StartsWith("SidePanel"))
            {
                help.Set(TestModeHelp.HelpType.SelectChangeExit);
            }
            else
            {
                help.Set(TestModeHelp.HelpType.SelectExit);
            }

            switch (element.Event)
			{
				//全ランプの点灯
				case "All":
					SetAllLamps(true);
					break;

				//全ランプの自動点灯
				case "Auto":
					// Starts the repeating automatic sequence with a 0.8 second step; the handle
					// is stored so OnChangeMenuOff can stop it.
					coAuto = StartCoroutine(CoAutoCheck(0.8f));
					break;

				//タイトルパネルのランプの点灯 
				case "TitlePanelR":
					// Lights every LED of the panel in one color at full power, since the default
					// gain of 31 gives the byte 0xFF.
					SetTapeLed(ByteArrayOutputType.TapeLED_TitlePanel, LampPattern.Red);
					break;
				case "TitlePanelG":
					SetTapeLed(ByteArrayOutputType.TapeLED_TitlePanel, LampPattern.Green);
					break;
				case "TitlePanelB":
					SetTapeLed(ByteArrayOutputType.TapeLED_TitlePanel, LampPattern.Blue);
					break;
				case "TitlePanelW":
					SetTapeLed(ByteArrayOutputType.TapeLED_TitlePanel, LampPattern.White);
					break;

				//サイドパネルのランプの点灯 
				case "SidePanelR":
					SetTapeLed(ByteArrayOutputType.TapeLED_SidePanel, LampPattern.Red);
					break;
				case "SidePanelG":
					SetTapeLed(ByteArrayOutputType.TapeLED_SidePanel, LampPattern.Green);
					break;
				case "SidePanelB":
					SetTapeLed(ByteArrayOutputType.TapeLED_SidePanel, LampPattern.Blue);
					break;
				case "SidePanelW":
					SetTapeLed(ByteArrayOutputType.TapeLED_SidePanel, LampPattern.White);
					break;

				//カードリーダーのランプの点灯 
				case "CardReaderR":
					SetCardReaderLamp(LampPattern.Red);
					break;
				case "CardReaderG":
					SetCardReaderLamp(LampPattern.Green);
					break;
				case "CardReaderB":
					SetCardReaderLamp(LampPattern.Blue);
					break;
				case "CardReaderW":
					SetCardReaderLamp(LampPattern.White);
					break;

				//SPECIALボタンランプの点灯
				case "SpecialButton":
					// Turns the other lamps off first and then lights only the special button.
					SetSkillButtonLamp(true);
					break;
			}
		}

		/// <summary>
		///   選択状態でなくなった時に呼ばれる
		/// </summary>
		/// <param name="element">現在選んでいるメニュー要素</param>
		protected override void OnChangeMenuOff(TestModeMenuElement element)
		{
			switch (element.Event)
			{
				//全ランプの消灯 
				case "All":
					SetAllLamps(false);
					break;

				//全ランプの自動点灯の停止
				case "Auto":
					// Clears whatever the sequence left lit, then stops the coroutine through the
					// stored handle.
					SetAllLamps(false);
					StopCoroutine(ref coAuto);
					break;

				//タイトルパネルのランプの消灯 
				case "TitlePanelR":
				case "TitlePanelG":
				case "TitlePanelB":
				case "TitlePanelW":
					// Every color item of a panel ends the same way: the whole panel is switched
					// off and its labels are reset.
					SetTapeLed(ByteArrayOutputType.TapeLED_TitlePanel, LampPattern.Off);
					break;

				//サイドパネルのランプの消灯 
				case "SidePanelR":
				case "SidePanelG":
				case "SidePanelB":
				case "SidePanelW":
					SetTapeLed(ByteArrayOutputType.TapeLED_SidePanel, LampPattern.Off);
					break;

				//カードリーダーのランプの消灯 
				case "CardReaderR":
				case "CardReaderG":
				case "CardReaderB":
				case "CardReaderW":
					SetCardReaderLamp(LampPattern.Off);
					break;
			
				//SPECIALボタンランプの消灯 
				case "SpecialButton":
					SetSkillButtonLamp(false);
					break;
			}
		}

		/// <summary>
		///   選択状態の時に繰り返し呼ばれる
		/// </summary>
		/// <param name="element">現在選んでいるメニュー要素</param>
		protected override void OnUpdate(TestModeMenuElement element)
		{
			// Right or Service steps forward and Left steps back; with neither input nothing is
			// written this frame.
			var isNext = TestModeInput.Instance.IsRepeat(TestModeInput.Key.Right) ||
			             TestModeInput.Instance.IsRepeat(TestModeInput.Key.Service);
			var isPrev = TestModeInput.Instance.IsRepeat(TestModeInput.Key.Left);

			if (!isNext && !isPrev)
			{
				return;
			}

			// count is the panel's LED count; for other items it stays 1 and the switch below has
			// no matching case, so nothing is written.
			var count = 1;
			if (element.Event.StartsWith("TitlePanel"))
			{
				count = 48;
			}
			else if (element.Event.StartsWith("SidePanel"))
			{
				count = 49;
			}

			// Steps run from -1 to count+30 and wrap at both ends: for the 49-LED side panel,
			// going forward from 79 returns to -1, and going back from -1 jumps to 79.
			if (isNext)
			{
				tapeLedMode++;
				if (tapeLedMode >= (count + 31))
				{
					tapeLedMode = -1;
				}
			}
			else if (isPrev)
			{
				tapeLedMode--;
				if (tapeLedMode < -1)
				{
					tapeLedMode = (count + 31) - 1;
				}
			}

            int idxGrain;
            // Positions 0 to count-1 address a single LED; -1 and positions past the LED range
            // give -1, which lights all LEDs.
            if (tapeLedMode < count)
            {
                idxGrain = tapeLedMode;
            }
            else
            {
                idxGrain = -1;
            }

            byte gain;
            // Past the LED range the position becomes a power level: on the title panel, position
            // 48 gives gain 0 and 78 gives gain 30; otherwise gain is 31, the full level.
            if (tapeLedMode >= count)
            {
                gain = (byte)(tapeLedMode - count);
            }
            else
            {
                gain = 0b1_1111;
            }

            // Repaints the chosen panel in the item's color with the computed index and gain; for
            // example, title panel position 5 lights only LED 5 at full power and shows "ON
            // IDX:6".
            switch (element.Event)
            {
                case "TitlePanelR":
                    SetTapeLed(ByteArrayOutputType.TapeLED_TitlePanel, LampPattern.Red, idxGrain, gain);
                    break;
                case "TitlePanelG":
                    SetTapeLed(ByteArrayOutputType.TapeLED_TitlePanel, LampPattern.Green, idxGrain, gain);
                    break;
                case "TitlePanelB":
                    SetTapeLed(ByteArrayOutputType.TapeLED_TitlePanel, LampPattern.Blue, idxGrain, gain);
                    break;
                case "TitlePanelW":
                    SetTapeLed(ByteArrayOutputType.TapeLED_TitlePanel, LampPattern.White, idxGrain, gain);
                    break;

                case "SidePanelR":
                    SetTapeLed(ByteArrayOutputType.TapeLED_SidePanel, LampPattern.Red, idxGrain, gain);
                    break;
                case "SidePanelG":
                    SetTapeLed(ByteArrayOutputType.TapeLED_SidePanel, LampPattern.Green, idxGrain, gain);
                    break;
                case "SidePanelB":
                    SetTapeLed(ByteArrayOutputType.TapeLED_SidePanel, LampPattern.Blue, idxGrain, gain);
                    break;
                case "SidePanelW":
                    SetTapeLed(ByteArrayOutputType.TapeLED_SidePanel, LampPattern.White, idxGrain, gain);
                    break;
            }
		}

		/// <summary>
		///   ランプ(全体)の ON/OFF を制御する
		/// </summary>
		/// <param name="isEnable"> 点灯する場合 true </param>
		private void SetAllLamps(bool isEnable)
		{
			//表示テキストの更新を行う
			new List<Text> { specialLampText }
				.ForEach(t => t.text = isEnable ? On : Off);
			                                                                                      
			//各ランプの点灯状態を変更する
			SetTapeLed(ByteArrayOutputType.TapeLED_TitlePanel, isEnable ? LampPattern.All : LampPattern.Off);
			// All lights every LED white at full power and marks all four color labels of the
			// panel on; Off writes zeros and resets those labels.
			SetTapeLed(ByteArrayOutputType.TapeLED_SidePanel, isEnable ? LampPattern.All : LampPattern.Off);
			SetCardReaderLamp(isEnable ? LampPattern.All : LampPattern.Off);
			// The special button is driven as a plain on/off output rather than a byte array.
			UJKIO.SetBoolean(BooleanOutputType.SpecialButtonLamp, isEnable);
		}

		/// <summary>
		///   スペシャルボタンのランプの ON/OFF を制御する
		/// </summary>
		/// <param name="isEnable"> 点灯する場合 true </param>
		private void SetSkillButtonLamp(bool isEnable)
		{
			// Clears every other lamp first so the special button is the only one lit; this also
			// resets specialLampText, which is then set again below.
			SetAllLamps(false);

			//表示テキストの更新を行う
			specialLampText.text = isEnable ? On : Off;
			UJKIO.SetBoolean(BooleanOutputType.SpecialButtonLamp, isEnable);
		}

		/// <summary>
		///   カードリーダーのランプの ON/OFF を制御する
		/// </summary>
		/// <param name="pattern">どの色で光らせるか</param>
		private void SetCardReaderLamp(LampPattern pattern)
		{
			// One byte per channel in R, G, B order; White and All send the same bytes and differ
			// only in which labels show on.
			var values = new byte[3];
			switch (pattern)
			{
				// 赤
				case LampPattern.Red:
					values[0] = 0xFF;
					values[1] = 0x00;
					values[2] = 0x00;

					cardReaderRText.text = On;
					cardReaderGText.text = Off;
					cardReaderBText.text = Off;
					cardReaderWText.text = Off;
					break;

				// 緑
				case LampPattern.Green:
					values[0] = 0x00;
					values[1] = 0xFF;
					values[2] = 0x00;

					cardReaderRText.text = Off;
					cardReaderGText.text = On;
					cardReaderBText.text = Off;
					cardReaderWText.text = Off;
					break;

				// 青
				case LampPattern.Blue:
					values[0] = 0x00;
					values[1] = 0x00;
					values[2] = 0xFF;

					cardReaderRText.text = Off;
					cardReaderGText.text = Off;
					cardReaderBText.text = On;
					cardReaderWText.text = Off;
					break;

				// 白
				case LampPattern.White:
					values[0] = 0xFF;
					values[1] = 0xFF;
					values[2] = 0xFF;

					cardReaderRText.text = Off;
					cardReaderGText.text = Off;
					cardReaderBText.text = Off;
					cardReaderWText.text = On;
					break;

				case LampPattern.Off:
					values[0] = 0x00;
					values[1] = 0x00;
					values[2] = 0x00;

					cardReaderRText.text = Off;
					cardReaderGText.text = Off;
					cardReaderBText.text = Off;
					cardReaderWText.text = Off;
					break;

				// 全ての色
				case LampPattern.All:
					values[0] = 0xFF;
					values[1] = 0xFF;
					values[2] = 0xFF;

					cardReaderRText.text = On;
					cardReaderGText.text = On;
					cardReaderBText.text = On;
					cardReaderWText.text = On;
					break;

				// Any value outside the six defined patterns is rejected.
				default:
					throw new ArgumentException();
			}

			// 点灯制御
			UJKIO.SetByteArray(ByteArrayOutputType.CardReaderLED, values);
		}

		/// <summary>
		///   フルカラー型LEDのランプの ON/OFF を制御する
		/// </summary>
		/// <param name="type">基板情報種別</param>
		/// <param name="wait">待機時間</param>
		private IEnumerator CoAutoTape(ByteArrayOutputType type, WaitForSeconds wait)
		{
			// Each color is shown for one wait period, and the panel is switched off before the
			// next color.
			var list = new [] { LampPattern.Red, LampPattern.Green, LampPattern.Blue, LampPattern.White };

			// 色を変更
			var idxPattern = 0;
			var count = GetTapeLEDCount(type);
			while (idxPattern < list.Length)
			{
				var pattern = list[idxPattern];

                SetTapeLed(type, pattern);
				yield return wait;

                SetTapeLed(type, LampPattern.Off);

                idxPattern++;
            }
		}

		/// <summary>
		///   フルカラー型LEDの点滅点灯を繰り返す
		/// </summary>
		/// <param name="seconds">待機時間</param>
		private IEnumerator CoAutoCheck(float seconds)
		{
			// A single WaitForSeconds is reused for every pause; each pass has 15 pauses, so at
			// 0.8 seconds one full pass takes 12 seconds.
			var wait = new WaitForSeconds(seconds);

			//停止されるまで繰り返す
			while (true)
			{
				// Each nested sequence runs to completion before the next starts: title panel
				// colors first, then side panel colors.
				yield return CoAutoTape(ByteArrayOutputType.TapeLED_TitlePanel, wait);
				yield return CoAutoTape(ByteArrayOutputType.TapeLED_SidePanel, wait);

				SetCardReaderLamp(LampPattern.Red);
				yield return wait;
				SetCardReaderLamp(LampPattern.Green);
				yield return wait;
				SetCardReaderLamp(LampPattern.Blue);
				yield return wait;
				// White stays on the card reader until SetSkillButtonLamp below switches all lamps
				// off first.
				SetCardReaderLamp(LampPattern.White);
				yield return wait;

				SetSkillButtonLamp(true);
				yield return wait;
				SetSkillButtonLamp(false);


				// Each pass ends with everything on for one pause and then everything off for one
				// pause.
				SetAllLamps(true);
				yield return wait;
				SetAllLamps(false);
				yield return wait;
			}
		}

		/// <summary>
		///   フルカラー型LEDの表示用テキスト を取得する
		/// </summary>
		/// <param name="type">基板情報種別</param>
		/// <param name="pattern">色</param>
		private List<Text> GetTapeLedValueText(ByteArrayOutputType type, LampPattern pattern)
		{
			// Off, and any device type not listed, yields an empty list; SetTapeLed then resets
			// the labels through GetTapeLedValueTextOff instead.
			var list = new List<Text>();
			switch (type)
			{
				case ByteArrayOutputType.TapeLED_TitlePanel:
					switch (pattern)
					{
						// 赤色
						case LampPattern.Red:
							list.Add(titlePanelRText);
							break;
						// 緑色
						case LampPattern.Green:
							list.Add(titlePanelGText);
							break;
						// 青色
						case LampPattern.Blue:
							list.Add(titlePanelBText);
							break;
						// 白色
						case LampPattern.White:
							list.Add(titlePanelWText);
							break;
						// 全ての色
						case LampPattern.All:
							list.Add(titlePanelRText);
							list.Add(titlePanelGText);
							list.Add(titlePanelBText);
							list.Add(titlePanelWText);
							break;
					}
					break;

				case ByteArrayOutputType.TapeLED_SidePanel:
					switch (pattern)
					{
						// 赤色
						case LampPattern.Red:
							list.Add(sidePanelRText);
							break;
						// 緑色
						case LampPattern.Green:
							list.Add(sidePanelGText);
							break;
						// 青色
						case LampPattern.Blue:
							list.Add(sidePanelBText);
							break;
						// 白色
						case LampPattern.White:
							list.Add(sidePanelWText);
							break;
						// 全ての色
						case LampPattern.All:
							list.Add(sidePanelRText);
							list.Add(sidePanelGText);
							list.Add(sidePanelBText);
							list.Add(sidePanelWText);
							break;
					}
					break;

				case ByteArrayOutputType.CardReaderLED:
					switch (pattern)
					{
						// 赤色
						case LampPattern.Red:
							list.Add(cardReaderRText);
							break;
						// 緑色
						case LampPattern.Green:
							list.Add(cardReaderGText);
							break;
						// 青色
						case LampPattern.Blue:
							list.Add(cardReaderBText);
							break;
						// 白色
						case LampPattern.White:
							list.Add(cardReaderWText);
							break;
						// 全ての色
						case LampPattern.All:
							list.Add(cardReaderRText);
							list.Add(cardReaderGText);
							list.Add(cardReaderBText);
							list.Add(cardReaderWText);
							break;
					}
					break;
			}

			return list;
		}

		/// <summary>
		///   フルカラー型LEDの表示用テキストを、消灯表示に変更する
		/// </summary>
		/// <param name="type">基板情報種別</param>
		private Text GetTapeLedValueTextOff(ByteArrayOutputType type)
		{
			// Resets all four color labels of the given device to the off text.
			switch (type)
			{
				case ByteArrayOutputType.TapeLED_TitlePanel:
					titlePanelRText.text = Off;
					titlePanelGText.text = Off;
					titlePanelBText.text = Off;
					titlePanelWText.text = Off;
					break;
				case ByteArrayOutputType.TapeLED_SidePanel:
					sidePanelRText.text = Off;
					sidePanelGText.text = Off;
					sidePanelBText.text = Off;
					sidePanelWText.text = Off;
					break;
				case ByteArrayOutputType.CardReaderLED:
					cardReaderRText.text = Off;
					cardReaderGText.text = Off;
					cardReaderBText.text = Off;
					cardReaderWText.text = Off;
					break;
			}

			return null;
		}

		/// <summary>
		///   フルカラー型LEDのランプの ON/OFF を制御する
		/// </summary>
		/// <param name="type">基板情報種別</param>
		/// <param name="pattern">色</param>
		private void SetTapeLed(ByteArrayOutputType type, LampPattern pattern, int idxGrain = -1, byte gain = 0b01_1111)
		{
			var r = (byte)0;
			var g = (byte)0;
			var b = (byte)0;
			var colorName = "ON";

            byte d;
			switch (pattern)
			{
				case LampPattern.Red:
                    // The channel byte keeps gain in the upper five bits and sets the lower three:
                    // gain 31 gives 248 | 7 = 255, gain 0 gives 7, gain 10 gives 87.
                    d = (byte)((byte)(gain << 3) | 0b111);
					r = d;
					g = 0;
					b = 0;
					colorName = "ON";
					break;
				case LampPattern.Green:
                    d = (byte)((byte)(gain << 3) | 0b111);
                    r = 0;
					g = d;
					b = 0;
					colorName = "ON";
					break;
				case LampPattern.Blue:
                    d = (byte)((byte)(gain << 3) | 0b111);
                    r = 0;
					g = 0;
					b = d;
					colorName = "ON";
					break;
				case LampPattern.White:
				case LampPattern.All:
                    d = (byte)((byte)(gain << 3) | 0b111);
                    r = d;
					g = d;
					b = d;
					colorName = "ON";
					break;
				case LampPattern.Off:
					r = 0;
					g = 0;
					b = 0;
					colorName = Off;
					break;
				default:
					throw new ArgumentException();
			}

            // Bytes used by the device at three per LED: 144 for the title panel and 147 for the
            // side panel.
            var count = (GetTapeLEDCount(type) * 3);
			// Single-LED mode zeroes the whole buffer and writes only one RGB triple; for example,
			// idxGrain 5 fills bytes 15 to 17.
			if (idxGrain >= 0)
			{
				for (var idx = 0; idx < tape_led_data.Length; idx++)
				{
					tape_led_data[idx] = 0;
				}

				tape_led_data[(idxGrain * 3) + 0] = r;
				tape_led_data[(idxGrain * 3) + 1] = g;
				tape_led_data[(idxGrain * 3) + 2] = b;
			}
			else
			{
				// Otherwise the same triple is repeated across every LED of the device.
				for (var i = 0; i < count; i += 3)
				{
					tape_led_data[i + 0] = r;
					tape_led_data[i + 1] = g;
					tape_led_data[i + 2] = b;
				}
			}

			// The whole buffer is handed over on every call, not only the bytes used by this
			// device.
			UJKIO.SetByteArray(type, tape_led_data);

			// テキストの表示
			var texts = GetTapeLedValueText(type, pattern);
			// Labels read like "ON IDX:6 POW:10": the index is shown one-based and only for
			// multi-LED devices, and the power only when it differs from 31.
			if (texts.Count > 0)
			{
				if (GetTapeLEDCount(type) > 1)
				{
					if (idxGrain >= 0)
					{
						colorName += string.Format(" IDX:{0}", idxGrain + 1);
					}
					else
					{
						colorName += " ALL";
					}
				}

				if (gain != 0b1_1111)
				{
					colorName += string.Format(" POW:{0}", gain);
				}

				colorName = "<color=red>" + colorName + "</color>";

				foreach (var text in texts)
				{
					text.text = colorName;
				}
			}
			else if (pattern == LampPattern.Off)
			{
				GetTapeLedValueTextOff(type);
			}
		}


		/// <summary>
		/// LEDs per output device; it sets how many bytes SetTapeLed fills, and the 48 and 49 match
		/// the counts OnUpdate steps through. Unknown types throw.
		/// </summary>
		private int GetTapeLEDCount(ByteArrayOutputType type)
		{
			switch (type)
			{
				case ByteArrayOutputType.CardReaderLED:
					return 1;
				case ByteArrayOutputType.TapeLED_TitlePanel:
					return 48;
				case ByteArrayOutputType.TapeLED_SidePanel:
					return 49;
				default:
					throw new ArgumentException();
			}
		}

        /// <summary>
        /// Output buffer shared by both tape panels and reused across calls; 195 bytes hold 65 RGB
        /// triples, enough for either panel.
        /// </summary>
        private byte[] tape_led_data = new byte[195];
	}
}
