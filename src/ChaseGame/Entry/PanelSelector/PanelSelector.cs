/*
 * Tracks which of the serialized SelectPanel objects is chosen and moves a cursor, and optionally
 * two arrows, onto it. Start clears every panel's highlight and leaves nothing selected, except in
 * DICIDE_ONLY mode, where the first panel is preselected. Each frame, Update runs the cursor move
 * only while AsseptInput is true, as set by StartInput and StopInput, and InputPanelIndex reports
 * input. The Signal property hands out the stored panel signal once and then resets it.
 */
using UnityEngine;


namespace ChaseGame.Entry.PanelSelector
{
	public class PanelSelector : MonoBehaviour
	{
		//プロパティ	===========================================================

		/// <summary>
		/// パネル情報
		/// </summary>
		public PanelSignal Signal 
		{
			// Reading consumes the signal: the stored value is returned and replaced by NO_SIGNAL.
			// A second read before a new signal is set gets NO_SIGNAL.
			get
			{ 
				PanelSignal tmp = this.m_signal;
				this.m_signal = PanelSignal.NO_SIGNAL;
				return tmp; 
			}
			private set
			{
				this.m_signal = value;
			}
		}

		/// <summary>
		/// インプット
		/// </summary>
		public bool AsseptInput 
		{ 
			get; 
			private set; 
		}

		/// <summary>
		/// インプットスタート
		/// </summary>
		public void StartInput()
		{ 
			this.AsseptInput = true; 
		}

		/// <summary>
		/// インプットストップ
		/// </summary>
		public void StopInput()	
		{ 
			this.AsseptInput = false; 
		}

		//エントリーポイント ============================================================

		//システム関連 ----------------------------

		/// <summary>
		/// 初期化
		/// </summary>
		private void Start()
		{
			//全員を選択しているか
			m_selectPanelIndex = nonIndex;
			for (int i = 0; i < m_panels.Length; ++i)
			{
				m_panels[i].IsSelecting = false;
			}

			//入力方式によって処理切り替え
			//決定ボタンだけなら最initialize値にしておく
			if (m_useSelectType == InputType.DICIDE_ONLY)
			{
				// In DICIDE_ONLY mode panel 0 starts selected, so MoveSelectCursor has a valid
				// index without any movement input.
				this.m_selectPanelIndex = 0;
			}
		}

		/// <summary>
		/// 描写更新
		/// </summary>
		private void Update()
		{
			if(this.AsseptInput && this.InputPanelIndex())
			{
				this.MoveSelectCursor();
			}
		}

		/// <summary>
		/// 入力方式によって処理の切り替え
		/// </summary>
		/// <returns></returns>
		bool InputPanelIndex()
		{
			bool didInput = false;
			switch (this.m_useSelectType)
			{
				case InputType.TRACKBALL_VERTICAL:
                    {
						break;
					};
				case InputType.TRACKBALL_HORIZONTAL:
                    {
						break;
					};
				case InputType.TOUCH_PANEL:
                    {
						break;
					};
				case InputType.SCRIPT_ONLY:
                    {
						break;
					};
				case InputType.DICIDE_ONLY:
                    {
						break;
					};
				default:
                    {
						break;
					}
			}

			return didInput;
		}

		//メソッド ===============================================================

		/// <summary>
		/// いらないかもでも残しとく
		/// </summary>
		void MoveSelectCursor()
		{

			// Only the panel at m_selectPanelIndex is flagged as selecting, and all others are
			// cleared. m_selectPanelIndex must be a valid index when this runs, since nonIndex
			// (-1) makes the m_panels access below throw.
			for (int i = 0; i < m_panels.Length; ++i)
			{
				if (i == this.m_selectPanelIndex)
				{
					//選択したパネルを点滅させる
					this.m_panels[i].IsSelecting = true;
				}
				else
				{
					this.m_panels[i].IsSelecting = false;
				}

			}
			Transform panelTransfrom = this.m_panels[m_selectPanelIndex].GetTransform();

			// Copying the cursor's position keeps its z while x and y follow the panel.
			Vector3 pos = this.m_cursorTransform.position;
			pos.x = panelTransfrom.position.x;
			pos.y = panelTransfrom.position.y;
			this.m_cursorTransform.position = pos;

			//矢印があるならパネルの位置から必要な位置へ移動

			if (m_panels.Length == 1) return;

			// A distance of noDisplay (-1), like a single panel, leaves both arrows where they
			// are.
			if (this.m_distanseToArrow == noDisplay)  return;

			// Vertical mode offsets the arrows sideways, and horizontal mode offsets them up and
			// down. With distance 100 in vertical mode, the next arrow sits at panel x + 100 and
			// the preview arrow at x − 100. In horizontal mode they sit at y − 100 and y + 100.
			// Both arrows reuse pos, so they also take the cursor's z.
			if (this.m_useSelectType == InputType.TRACKBALL_HORIZONTAL || this.m_useSelectType == InputType.TRACKBALL_VERTICAL)
			{
				int valueX = 0;
				int valueY = 0;
				if (this.m_useSelectType == InputType.TRACKBALL_VERTICAL) valueX = this.m_distanseToArrow;	//座標修正
				else valueY = this.m_distanseToArrow;		//座標修正
			
				Vector3 nextPos = this.m_nextArrowTransform.position;
				pos.x = panelTransfrom.position.x + valueX;
				pos.y = panelTransfrom.position.y - valueY;
				this.m_nextArrowTransform.position = pos;

				Vector3 previewPos = this.m_previewArrowTransform.position;
				pos.x = panelTransfrom.position.x - valueX;
				pos.y = panelTransfrom.position.y + valueY;
				this.m_previewArrowTransform.position = pos;
			}
		}

		/// <summary>
		/// いらないかもでも残しとく
		/// </summary>
		/// <param name="direction"></param>
		/// <returns></returns>
		bool MovePanel(Direction direction)
		{
			// NEXT from no selection jumps to the last panel; otherwise it steps forward and stops
			// at the last. PREVIEW from no selection jumps to panel 0; otherwise it steps back and
			// stops at 0. The result is true only when the index actually changed, so a press at
			// either end returns false.
			bool didMove = false;
			int defaultindex = this.m_selectPanelIndex;

			switch (direction)
			{
				//superで決定のインデックスを選んだ
				case Direction.NEXT:
					{
						if (this.m_selectPanelIndex == nonIndex)
						{
							this.m_selectPanelIndex = m_panels.Length - 1;
							break;
						}
						//descoを超えない範囲で選んだ
						if (this.m_selectPanelIndex < m_panels.Length - 1)
						{
							this.m_selectPanelIndex++;
							break;
						}
						break;
					}
				//superの初期インデックスを選んでいる	 未選択状態
				case Direction.PREVIEW:
					{
						//1つ選択していて越えない場合
						if (this.m_selectPanelIndex == nonIndex)
						{
							this.m_selectPanelIndex = 0;
							break;
						}
						if (this.m_selectPanelIndex > 0)
						{
							this.m_selectPanelIndex--;
							break;
						}
						break;
					}
			}
			//押したら動く
			if (defaultindex != this.m_selectPanelIndex)
			{
				didMove = true;
			}
			return didMove;
		}

		//フィールド =============================================================

		//private field ----------------------------
		/// <summary>
		/// バリエーション
		/// </summary>
		private enum Direction
		{
			NEXT,
			PREVIEW
		}

		/// <summary>
		/// 選択されたパネル情報
		/// </summary>
		private PanelSignal m_signal;

		/// <summary>
		/// とりあえず-1
		/// </summary>
		private const int nonIndex = -1;

		/// <summary>
		/// 現在のパネル配列内の番号
		/// </summary>
		private int m_selectPanelIndex;

		/// <summary>
		/// パネル配置情報
		/// </summary>
		[SerializeField]
		private SelectPanel[] m_panels;

		/// <summary>
		/// カーソルの位置情報
		/// </summary>
		[SerializeField]
		private Transform m_cursorTransform;

		/// <summary>
		/// 次の選択肢へ移動する矢印
		/// </summary>
		[SerializeField]
		private Transform m_nextArrowTransform;

		/// <summary>
		/// 前の選択肢へ戻る矢印
		/// </summary>
		[SerializeField]
		private Transform m_previewArrowTransform;

		/// <summary>
		/// 表示しない
		/// </summary>
		private const int noDisplay = -1;

		/// <summary>
		/// パネルから矢印マークへの距離
		/// </summary>
		[SerializeField]
		[Range(noDisplay, 1920)]
		private int m_distanseToArrow;

		/// <summary>
		/// インプットタイプ(トラックボール、押すだけ、タッチスクリーン)
		/// </summary>
		[SerializeField]
		private InputType m_useSelectType;
	}
}
