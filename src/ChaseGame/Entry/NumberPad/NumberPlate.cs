using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ChaseGame.Entry.NumberPad
{
	/// <summary>
	/// テンキーの入力に使うクラス    
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class NumberPlate : MonoBehaviour
	{
		//クラス =================================================================

		private class NumPadEvent : UnityEvent<NumberPlateLabel>
		{

		}

		//フィールド =============================================================

		//private field ----------------------------

		/// <summary>
		/// 押されたテンキーの番号
		/// </summary>
		[SerializeField]
		private NumberPlateLabel m_setNumber;

		/// <summary>
		/// ボタン構造
		/// </summary>
		private Button m_button;

		/// <summary>
		/// NumPadEventのインスタンス
		/// </summary>
		UnityEvent<NumberPlateLabel> m_pushPlateEvent;

		//エントリーポイント =============================================================================

		/// <summary>
		/// 初期化処理
		/// </summary>
		public void Awake( )
		{
			// The Button is required, yet its clicks are not wired here, so OnButtonPressed must
			// be hooked up elsewhere.
			this.m_button = GetComponent<Button>();
			this.m_pushPlateEvent = new NumPadEvent();
		}

        /// <summary>
        /// 個別に登録
        /// </summary>
        public void OnButtonPressed( )
        {
            // Sends this plate's label, not its position, so the shuffled layout never changes
            // which digit is entered.
            this.m_pushPlateEvent.Invoke( this.m_setNumber );
        }
		
		/// <summary>
		/// label情報を使いやすいように渡す
		/// </summary>
		/// <returns></returns>
		public NumberPlateLabel GetLabel( ) { return this.m_setNumber; }
		
		/// <summary>
		/// パネルに処理を割り当てる
		/// </summary>
		/// <param name="action"></param>
		public void Subscribe(UnityAction<NumberPlateLabel> action)
		{
			// Subscribing before Awake throws, since the event is created there.
			this.m_pushPlateEvent.AddListener(action);
		}
	}
}
