using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ChaseGame.Entry.PanelSelector {
	/// <summary>
	/// パスコード用パネル
	/// </summary>
	public class SelectPanel : MonoBehaviour
	{
		//クラス	=============================================================
	
		private class NumPadEvent : UnityEvent<PanelSignal>
		{

		}

	//プロパティ	===========================================================

		/// <summary>
		/// 入力されたパネル
		/// </summary>
		public PanelSignal Signal 
		{ 
			get { return this.m_signal; } 
		}
		
		/// <summary>
		/// 選択中
		/// </summary>
		public bool IsSelecting
		{
			get;
			set;
		}

		//メソッド	===============================================================
		
		//public method ----------------------------

		/// <summary>
		/// 初期化
		/// </summary>
		public void Awake()
		{
			// A Button is optional here; without one the panel signals only when OnButtonPressed
			// is called directly.
			this.m_button = base.GetComponent<Button>();
			if(this.m_button != null)
			{
				this.m_button.onClick.AddListener(this.OnButtonPressed);
			}
			// The event is built after the click listener is added, but clicks only arrive after
			// Awake, so the order is safe; Subscribe must not run before Awake.
			this.m_pushPlateEvent = new NumPadEvent();
		}

		/// <summary>
		/// 個別に登録
		/// </summary>
		public void OnButtonPressed()
		{
			// Sends this panel's configured signal to every subscriber.
			this.m_pushPlateEvent.Invoke(this.m_signal);
		}
		
		/// <summary>
		/// CPU<ボタンをまとめているプログラムへ通知>
		/// </summary>
		/// <param name="action"></param>
		public void Subscribe(UnityAction<PanelSignal> action)
		{
			this.m_pushPlateEvent.AddListener(action);
		}
		
		//エントリーポイント =======================================================
		
		//システム関連 ----------------------------

		/// <summary>
		/// 押されたパネル
		/// </summary>
		[SerializeField]
		private PanelSignal m_signal;

		/// <summary>
		/// ボタン構造
		/// </summary>
		private Button m_button;

		/// <summary>
		/// イベントクラス
		/// </summary>
		private UnityEvent<PanelSignal> m_pushPlateEvent;

		//ゲット・セット―――――――――――――――――――――――――――――

		/// <summary>
		/// 位置情報
		/// </summary>
		/// <returns></returns>
		public Transform GetTransform()
		{
			// Used by the selector to place the cursor over this panel.
			return transform;
		}
	}
}
