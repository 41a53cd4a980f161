/*
 * Measures elapsed game time toward a target in seconds and raises a finish event once the target
 * is passed. StartTimer and ResetTimer restart the CoTick coroutine. CoTick adds Time.deltaTime to
 * m_remainTime each frame while IsProcessing is true, so m_remainTime holds the time elapsed since
 * the start. NowFloat and NowInt turn that elapsed value into a countdown, a count-up or the fixed
 * target, depending on m_countType. Subscribe needs Start to have run first, because Start creates
 * the finish event.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace ChaseGame.Timer
{
	/// <summary>
	/// タイマークラス
	/// </summary>
	public class TimerSystem : MonoBehaviour
	{
		/// <summary>
		/// カウントの種類
		/// </summary>
		public enum CountType
		{
			COUNT_UP,	//カウントアップ
			COUNT_DOWN,	//カウントダウン
			COUNT_STOP,	//ストップ
		};

		//プロパティ =============================================================================

		/// <summary>
		/// 目標時間を達成したかどうか
		/// </summary>
		public bool IsFinish
		{
			get 
			{
				// True once elapsed time reaches the target. With a target of 0, it is true right
				// after StartTimer.
				if(this.m_remainTime >= this.m_targetTime) return true;
				return false; 
			}
		}

		/// <summary>
		/// 現在のタイマー時間(float)
		/// </summary>
		public float NowFloat
		{
			get
			{
				switch (this.m_countType)
				{
					// A countdown shows target minus elapsed, clamped at 0. For example, target 30
					// with 12.5 seconds elapsed gives 17.5.
					case CountType.COUNT_DOWN:
						if (this.m_remainTime >= this.m_targetTime) return 0;
						return this.m_targetTime - this.m_remainTime;

					case CountType.COUNT_UP:
						if (this.m_remainTime >= this.m_targetTime) return this.m_targetTime;
						return this.m_remainTime;

					// The default case shares the COUNT_STOP branch and reports the target itself.
					default:
					case CountType.COUNT_STOP:
						return this.m_targetTime;
				}
			}
		}

		/// <summary>
		/// 現在のタイマー時間(int)
		/// </summary>
		public int NowInt
		{
			get
			{
				switch (this.m_countType)
				{
					case CountType.COUNT_DOWN:
						if (this.m_remainTime >= this.m_targetTime) return 0;
						// Ceiling keeps a countdown from showing 0 early. Target 10 with 9.1
						// seconds elapsed leaves 0.9, shown as 1; 0 appears only once elapsed
						// reaches the target.
						return (int)Math.Ceiling(this.m_targetTime - this.m_remainTime);

					case CountType.COUNT_UP:
						if (this.m_remainTime >= this.m_targetTime) return (int)Math.Floor(this.m_targetTime);
						// A count-up rounds down, so 3.9 elapsed seconds show as 3.
						return (int)Math.Floor(this.m_remainTime);

					default:
					case CountType.COUNT_STOP:
						return (int)Math.Ceiling(this.m_targetTime);
				}
			}
		}

		/// <summary>
		/// Timerが進んでいるかどうか
		/// </summary>
		public bool IsProcessing
		{
			// The timer also stands still while TestModeSkeleton.CabinetManager.IsEventMode is
			// true, whatever m_isProcessing holds.
			get { return this.m_isProcessing && !TestModeSkeleton.CabinetManager.IsEventMode; }
		}
		//フィールド =============================================================================

		//private field ----------------------------
		/// <summary>
		/// 目標時間
		/// </summary>
		private float m_targetTime;

		/// <summary>
		/// Timerのカウント方式
		/// </summary>
		[SerializeField]
		private CountType m_countType = CountType.COUNT_DOWN;

		/// <summary>
		/// 残り時間
		/// </summary>
		private float m_remainTime;

		/// <summary>
		/// Timerが進んでいるかどうか
		/// </summary>
		private bool m_isProcessing;

		/// <summary>
		/// 進んでいるタイマーをStopさせるための変数
		/// </summary>
		private Coroutine m_tickCoroutine;

		/// <summary>
		/// イベントを入れておくインスタンス
		/// </summary>
		private UnityEvent m_countFinishEvent;

		//エントリーポイント ======================================================================

		//メソッド ===============================================================================

		//public method ----------------------------

		/// <summary>
		/// カウントの設定
		/// </summary>
		/// <param name="countType"></param>
		public void SetCountType(CountType countType)
		{ 
			this.m_countType = countType; 
		}

		/// <summary>
		/// イベントの登録
		/// </summary>
		/// <param name="action"></param>
		public void Subscribe(UnityAction action)
		{
			this.m_countFinishEvent.AddListener(action);
		}

		/// <summary>
		/// 描写停止
		/// </summary>
		public void PauseTimer() 
		{			
			// Pausing only stops time from being added. The coroutine keeps running and exits on
			// elapsed time alone, so a paused timer never raises the finish event.
			this.m_isProcessing = false; 
		}

		/// <summary>
		/// 描写再開
		/// </summary>
		public void ResumeTimer() 
		{
			this.m_isProcessing = true; 
		}

		/// <summary>
		/// タイマー開始
		/// 今回はtargetTimeを引数
		/// </summary>
		/// <param name="targetTime"></param>
		public void StartTimer(float targetTime)
		{
			// Stopping the previous coroutine first means only one CoTick adds time. Two running
			// together would each add deltaTime and each raise the finish event.
			if (this.m_tickCoroutine != null) base.StopCoroutine(this.m_tickCoroutine);

			this.m_remainTime = 0;
			this.m_targetTime = targetTime;
			this.m_isProcessing = true;
			// StartCoroutine runs CoTick up to its first yield at once. With COUNT_STOP the loop
			// is skipped, so the finish event fires inside this call.
			this.m_tickCoroutine = StartCoroutine(this.CoTick());
		}

		/// <summary>
		/// タイマーリセット
		/// </summary>
		public void ResetTimer()
		{
			// Restarts elapsed time from 0 with the current target, and resumes the timer even if
			// it was paused.
			if(this.m_tickCoroutine != null) base.StopCoroutine(this.m_tickCoroutine);

			this.m_remainTime = 0;
			this.m_isProcessing = true;
			this.m_tickCoroutine = StartCoroutine(this.CoTick());
		}

		/// <summary>
	    /// 設定するTargetTimeのint表示
	    /// </summary>
		public int TargetTime 
		{
			get 
			 {
				// Truncates toward zero and caps at 999: 12.7 gives 12, and 1500 gives 999.
				if(this.m_targetTime < 999) return (int)this.m_targetTime;
				return 999;
			 }
		 }
		//システム関連 ----------------------------

		bool isAgingMode = false;
		/// <summary>
		/// エージングモード
		/// </summary>
		/// <param name="enable"></param>
		public void SetTickTimeAgingMode(bool enable)
		{
			this.isAgingMode = enable;
		}




		/// <summary>
		/// 初期化
		/// </summary>
		private void Start()
		{
			// Until this runs, m_countFinishEvent is null, so a Subscribe call or a finishing
			// CoTick before Start would throw.
			this.m_countFinishEvent	= new UnityEvent();
			this.m_remainTime = 0;
		}

		/// <summary>
		/// Tick
		/// </summary>
		/// <returns></returns>
		private IEnumerator CoTick()
		{
            // The loop uses <=, so it ends on the first frame where elapsed time exceeds the
            // target. It ends at once when the count type is COUNT_STOP.
            while (this.m_remainTime <= this.m_targetTime && this.m_countType != CountType.COUNT_STOP)
	        {
				// In development builds the T key toggles m_isProcessing, pausing or resuming the
				// timer.
				if (Input.GetKeyDown(KeyCode.T)) if (Debug.isDebugBuild) this.m_isProcessing = !this.m_isProcessing;

				if (this.IsProcessing) 
		        { 				
					this.m_remainTime += Time.deltaTime; 
					if(isAgingMode == true) 
					{ 			
						// Aging mode adds nine more deltaTime steps per frame, so time runs ten
						// times faster. A 60-second target finishes after about 6 real seconds.
						this.m_remainTime += Time.deltaTime * 9;
					}
		        }
			    yield return null;
	        }
			
			this.m_countFinishEvent.Invoke();
        }
    }
}
