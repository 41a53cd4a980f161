/*
 * Per-frame input layer for battle play that buffers button presses, so an action pressed slightly
 * early still fires. One instance registers itself as a static singleton in OnEnable, and any
 * other enabled instance destroys its own GameObject. Start builds one queue per GAME_KEY. Update
 * ages every buffered press by one frame, drops an expired head, then queues new presses. Gameplay
 * code polls IsButtonOn or IsButtonOnWithoutBuffer and may mark the head as checked, and
 * LateUpdate removes a checked head at the end of the frame. Axis and button reads go to UJKIO
 * when IsArcadeButton is true, and to Unity Input names from KeyConfig otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
	// 実行順序：何よりも早く動作する
	[DefaultExecutionOrder(-999)]
	public class GamePad : MonoBehaviour, IInputBattleShortCut
	{
		/// <summary>
		/// ゲームパッドの入力バッファを管理するクラス
		/// </summary>
		public class BufferedInput
        {
            /// <summary>
            /// 有効フレーム数
            /// プレイヤーの入力キーがYの場合
            /// 　入力状態が変わってから(入力状態が同じ状態で)の入力開始からの経過フレーム数を表す
            /// 　Yキーを押し続けた場合　XXX, 3, 2, 1, 0, -1, -2, -3, ...　と加算されていく
            /// 　その時 0 <= _enableFrame < BUFFERED_INPUT_FRAME(15) の間の _enableFrame を有効と判断する
            /// </summary>
            public int _enableFrame;

            /// <summary>
            /// Set when a caller consumes the press with bReset; IsEnable then reports false and
            /// LateUpdate dequeues it.
            /// </summary>
            public bool _checked;

            /// <summary>
            /// Defaults to a full window of BUFFERED_INPUT_FRAME frames.
            /// </summary>
            public BufferedInput() : this(GamePad.BUFFERED_INPUT_FRAME)
            {
            }

            public BufferedInput(int enableFrame)
            {
                _enableFrame = enableFrame;
                _checked = false;
            }

            /// <summary>
            /// 入力が使用可能かどうか
            /// </summary>
            public bool IsEnable()
            {
                // A press queued at 15 fails this check for the rest of its own frame, because 15
                // is not below 15. It becomes usable at the next Update at 14 and stays usable
                // through 0, which is 15 frames in all. IsButtonOnWithoutBuffer covers the press
                // frame itself.
                return !_checked && 0 <= this._enableFrame && this._enableFrame < GamePad.BUFFERED_INPUT_FRAME;
            }
        }
		
		public enum GAME_KEY
		{
			JUMP = 0,   // ジャンプ
			SLIDE,      // スライディング
			ACTION,     // アクション攻撃(叩く)
			SKILL,      // スキル発動(投げる)
			DASH,       // ダッシュ
            SKILL_CHANGE,   // スキル切替（トゲ）
			RESET_CAMERA,   // カメラ位置のリセット
			MAX
		};

		/// <summary>
		/// Divisor for raw trackball counts in GetRightHorizontal and GetRightVertical; for
		/// example, a delta of 32 counts reads as 2.0.
		/// </summary>
		public const float TRACKBALL_RATE = 16.0f;
		public const int BUFFERED_INPUT_FRAME = 15;

		private static GamePad _instance;

		/// <summary>
		/// Null until Start runs. Update and LateUpdate return early until then, while IsButtonOn
		/// and IsButtonOnWithoutBuffer index it directly.
		/// </summary>
		private Dictionary<GAME_KEY, Queue<BufferedInput>> m_inputQueue;

		public static GamePad Instance => _instance;

		/// <summary>
		/// Registration runs on enable, so a duplicate enabled later destroys itself while the
		/// first instance stays registered.
		/// </summary>
		private void OnEnable()
		{
			// インスタンスが登録済みの場合は自身を破棄
			if (Instance != null && this != Instance)
			{
				Destroy(this.gameObject);
				return;
			}

			_instance = this;
		}

		/// <summary>
		/// Only the registered instance clears the static, so disabling a duplicate leaves the
		/// active one in place.
		/// </summary>
		private void OnDisable()
		{
			// 自身が登録されているインスタンスだった場合は登録解除
			if (_instance == this)
			{
				_instance = null;
			}
		}

		private void Update()
		{
			if (m_inputQueue == null)
			{
				return;
			}
			// 入力バッファ管理
			for (GAME_KEY gameKey = GAME_KEY.JUMP; gameKey < GAME_KEY.MAX; gameKey++)
			{
				// All buffered presses age together, but only the head is checked for expiry, and
				// at most one entry per key is dequeued per frame.
				if (0 < m_inputQueue[gameKey].Count)
				{
					foreach (BufferedInput bufferedInput in m_inputQueue[gameKey])
					{
						bufferedInput._enableFrame--;
					}

					if (m_inputQueue[gameKey].Peek()._enableFrame < 0)
					{
						m_inputQueue[gameKey].Dequeue();
					}
				}
			}

			// New presses are queued after the aging loop, so they start the next frame at
			// BUFFERED_INPUT_FRAME - 1.
			if (this.GetButtonDown(GAME_KEY.JUMP))
			{
				m_inputQueue[GAME_KEY.JUMP].Enqueue(new BufferedInput(BUFFERED_INPUT_FRAME));
			}
			if (this.GetButtonDown(GAME_KEY.SLIDE))
			{
				m_inputQueue[GAME_KEY.SLIDE].Enqueue(new BufferedInput(BUFFERED_INPUT_FRAME));
			}
			if (this.GetButtonDown(GAME_KEY.ACTION))
			{
				m_inputQueue[GAME_KEY.ACTION].Enqueue(new BufferedInput(BUFFERED_INPUT_FRAME));
			}
			if (this.GetButtonDown(GAME_KEY.DASH))
			{
				m_inputQueue[GAME_KEY.DASH].Enqueue(new BufferedInput(BUFFERED_INPUT_FRAME));
			}
			if (this.GetButtonDown(GAME_KEY.RESET_CAMERA))
			{
				// RESET_CAMERA is queued with 1. At the next Update it reaches 0 and is usable for
				// that one frame, and the Update after that drops it at -1.
				m_inputQueue[GAME_KEY.RESET_CAMERA].Enqueue(new BufferedInput(1));
			}
			if (this.GetButtonDown(GAME_KEY.SKILL))
			{
				m_inputQueue[GAME_KEY.SKILL].Enqueue(new BufferedInput());
			}
		}

		private void LateUpdate()
		{
			if (m_inputQueue == null)
			{
				return;
			}
			// 入力バッファ管理
			// フレームの最後にリセットを行う(1回目のFixedUpdate呼ばれる前に_checkedを絶対にtrueにするため)
			for (GAME_KEY gameKey = GAME_KEY.JUMP; gameKey < GAME_KEY.MAX; gameKey++)
			{
				if (0 < m_inputQueue[gameKey].Count)
				{
					// Callers only ever mark the head through Peek, so at most one press per key
					// is consumed per frame.
					if (m_inputQueue[gameKey].Peek()._checked)
					{
						m_inputQueue[gameKey].Dequeue();
					}
				}
			}
		}

		/// <summary>
		/// ゲームパッドの入力バッファ初期化
		/// </summary>
		public void Start()
		{
			m_inputQueue = new Dictionary<GAME_KEY, Queue<BufferedInput>>();
			for (GAME_KEY gameKey = GAME_KEY.JUMP; gameKey < GAME_KEY.MAX; gameKey++)
			{
				m_inputQueue[gameKey] = new Queue<BufferedInput>();
			}
		}

		/// <summary>
		/// Looks only at the oldest buffered press and returns true while it is unconsumed and
		/// inside its window. With bReset the press is marked consumed, so a later call in the same
		/// frame returns false and LateUpdate drops it.
		/// </summary>
		public bool IsButtonOn(GAME_KEY key, bool bReset)
		{
			// ここに処理が来た時にはボタン入力してないはずなのでキーについては見ないで処理する
			Queue<BufferedInput> buffer = m_inputQueue[key];	// キーが配列内全て埋まっていることが前提なので例外処理は省く
			if (buffer.Count == 0)
			{
				return false;
			}

			BufferedInput p = buffer.Peek(); // キューから先頭データ取得
			bool bRet = p.IsEnable();

			if (bRet && bReset)
			{
				p._checked = true;
			}

			return bRet;
		}

        /// <summary>
        /// ボタン入力あり かつ バッファ待機時間に入っている
        /// </summary>
        public bool IsButtonOnWithoutBuffer(GAME_KEY key, bool bReset)
        {
            // True only when exactly one press is queued and it was queued this frame, with its
            // count still at BUFFERED_INPUT_FRAME. Any older press ahead of it makes this false.
            if (m_inputQueue[key].Count != 1)
            {
                return false;
            }

            BufferedInput p = m_inputQueue[key].Peek();
            bool bRet = p._enableFrame >= BUFFERED_INPUT_FRAME;

            if (bRet && bReset)
            {
                p._checked = true;
            }

            return bRet;
        }

        #region 入力判定関数
        /// <summary>
        /// 左スティック横数値取得
        /// キーボードの場合は上下左右斜めの判定追加あり
        /// </summary>
        public float GetLeftHorizontal()
		{
			// The arcade stick vector is clamped to unit length so diagonals do not exceed 1. For
			// example, (1, 1) becomes about (0.707, 0.707), and this returns 0.707.
			if (IsArcadeButton())
			{
				var v = UJKIO.GetVector2(Vector2InputType.Stick);
				if (v.magnitude > 1f)
				{
					v = v.normalized;
				}
				return v.x;
			}
			// Keyboard axes get the same clamp. With x = 1 and y = 1 the squared length is 2, so
			// the normalized x of about 0.707 is returned; otherwise the raw axis is read again.
			float x = Input.GetAxis(KeyConfig.HorizontalLeftKeyAxisName);
			float y = Input.GetAxis(KeyConfig.VerticalLeftKeyAxisName);
			return (1 < x * x + y * y) ? new Vector2(x, y).normalized.x : Input.GetAxis(KeyConfig.HorizontalLeftKeyAxisName);
		}

		/// <summary>
		/// 左スティック縦数値取得
		/// キーボードの場合は上下左右の判定追加あり
		/// </summary>
		public float GetLeftVertical()
		{
			if (IsArcadeButton())
			{
				var v = UJKIO.GetVector2(Vector2InputType.Stick);
				if (v.magnitude > 1f)
				{
					v = v.normalized;
				}
				return v.y;
			}
			float x = Input.GetAxis(KeyConfig.HorizontalLeftKeyAxisName);
			float y = Input.GetAxis(KeyConfig.VerticalLeftKeyAxisName);
			return (1 < x * x + y * y) ? new Vector2(x, y).normalized.y : Input.GetAxis(KeyConfig.VerticalLeftKeyAxisName);
		}

		/// <summary>
		/// 右スティック横数値取得
		/// キーボードの場合はtrackball代替、上下左右判定あり
		/// </summary>
		public float GetRightHorizontal()
		{
			if (IsArcadeButton())
			{
				return UJKIO.GetInt(IntInputType.TrackBallX) / TRACKBALL_RATE;
			}
			return Input.GetAxis(KeyConfig.HorizontalRightKeyAxisName);
		}

		/// <summary>
		/// 右スティック縦数値取得
		/// キーボードの場合はtrackball代替、上下左右判定あり
		/// </summary>
		public float GetRightVertical()
		{
			if (IsArcadeButton())
			{
				return UJKIO.GetInt(IntInputType.TrackBallY) / TRACKBALL_RATE;
			}
			return Input.GetAxis(KeyConfig.VerticalRightKeyAxisName);
		}

		/// <summary>
		/// 指定キー入力時 trueを返す
		/// </summary>
		bool GetButtonDown(GAME_KEY key)
		{
			if (IsArcadeButton())
			{
				var ujkKey = GameKeyToUJKIO(key);
				if (ujkKey == BooleanInputType.Nothing)
				{
					return false;
				}
				return UJKIO.IsTrigger(ujkKey);
			}
			// The Unity button name comes from KeyConfig.KeySettingDict, so each GAME_KEY read on
			// this path needs an entry there.
			return Input.GetButtonDown(KeyConfig.KeySettingDict[key]._buttonName);
		}

		/// <summary>
		/// 指定キー入力中 trueを返す
		/// </summary>
		public bool GetButton(GAME_KEY key)
		{
			if (IsArcadeButton())
			{
				var ujkKey = GameKeyToUJKIO(key);
				if (ujkKey == BooleanInputType.Nothing)
				{
					return false;
				}
				return UJKIO.GetBoolean(ujkKey);
			}
			string buttonName = KeyConfig.KeySettingDict[key]._buttonName;
			// Also true when the same name, read as a raw axis, is above 0, so a trigger mapped as
			// an axis counts as held.
			return Input.GetButton(buttonName) || 0 < Input.GetAxisRaw(buttonName);
		}

		/// <summary>
		/// 指定キー入力から離されたらtrueを返す
		/// </summary>
		public bool GetButtonUp(GAME_KEY key)
		{
			if (IsArcadeButton())
			{
				var ujkKey = GameKeyToUJKIO(key);
				if (ujkKey == BooleanInputType.Nothing)
				{
					return false;
				}
				return UJKIO.IsRelease(ujkKey);
			}
			return Input.GetButtonUp(KeyConfig.KeySettingDict[key]._buttonName);
		}
		#endregion

		/// <summary>
		/// JUMP through DASH map to matching device buttons; SKILL_CHANGE, RESET_CAMERA and MAX
		/// fall through to Test.
		/// </summary>
		private BooleanInputType GameKeyToUJKIO(GAME_KEY key)
		{
			switch (key)
			{
				case GAME_KEY.JUMP:
					return BooleanInputType.Jump;
				case GAME_KEY.SLIDE:
					return BooleanInputType.Sliding;
				case GAME_KEY.ACTION:
					return BooleanInputType.Attack;
				case GAME_KEY.SKILL:
					return BooleanInputType.Skill;
				case GAME_KEY.DASH:
					return BooleanInputType.Dash;
				default:
					return BooleanInputType.Test;
			}
		}

		private bool IsArcadeButton()
		{
			var isAging = OBLAZAAgingPlayManager.EnableAging;
			return true;
		}

		public UnityEngine.Events.UnityAction<GameConstants.Skill> OnChangeSkill { get; set; }

		/// <summary>
		/// Clears the skill-change subscribers so this component holds no references to them after
		/// destruction.
		/// </summary>
		private void OnDestroy()
		{
			OnChangeSkill = null;
		}
	}
}
