/*
 * Drives the music selection window: it lists the tracks the player owns from master data, sorts
 * them, and shows them six at a time on paged icon slots. Arrow buttons and animator signals move
 * between pages. Pressing a slot selects one track by id and raises OnBGMClicked with that id. The
 * confirm button then sends the selected id to the server. Opening this window closes the emote
 * window, so the two are not left open together. BGMInitialize must run before any paging or
 * pressing, and JukeboxFinalize releases the icon loaders at the end.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ChaseGame.UserData;

namespace ChaseGame
{
	/// <summary>
	/// 音楽窓用クラス
	/// </summary>
	public class UIJukebox : MonoBehaviour
	{
		/// <summary>
		/// Emote window that this window closes when it opens.
		/// </summary>
		[SerializeField]
		private UIEmote emote;

		[SerializeField]
		private Animator animWindow;
		[SerializeField]
		private GameObject closeButtonImage;
		[SerializeField]
		private Button BGMButton;
		[SerializeField]
		private GameObject disableButtonImage;

		[SerializeField]
		private Animator animBGM;
		[SerializeField]
		private AnimationEventManager m_AnimEvent;
		[SerializeField]
		private Image[] imgIcons;
		[SerializeField]
		private GameObject[] objIcons;
		[SerializeField]
		private Image[] imgSelected;

		[SerializeField]
		private TextMeshProUGUI textPageNum;
		[SerializeField]
		private TextMeshProUGUI textPageMax;

		[SerializeField]
		private Animator animArrowNext;
		[SerializeField]
		private Animator animArrowPrev;

		[SerializeField]
		private Button configSettingActionButton;

		//実際にサーバーを使った試験をする場合だけ
		//ローカルリストのBGMを使いたい場合に
		//数を設定する
		[SerializeField]
		private int DebugBGMCount;

		/// <summary>
		/// Open state; the paging and icon press handlers all return early while it is false.
		/// </summary>
		private bool isWindowOpen;
		/// <summary>
		/// Gate for the press handlers; it starts false and changes only through SetBGMAvailable or
		/// the reset in BGMInitialize.
		/// </summary>
		private bool isAvailable;

		/// <summary>
		/// Owned tracks in ascending sortID order; a slot's track sits at page * 6 + slot, taken
		/// modulo the count.
		/// </summary>
		private List<BGMItemParam> BGMData;

		private int totalBGMNum;
		/// <summary>
		/// Current page, zero-based; the page label shows it plus one.
		/// </summary>
		private int PageNum;
		/// <summary>
		/// Page count, rounded up from the track count; 0 when the player owns no track.
		/// </summary>
		private int PageMax;

		/// <summary>
		/// ボタンに表示する数
		/// これはデザインで決まる
		/// </summary>
		private const int MAX_PAGE_ICON_NUM = 6;

		/// <summary>
		/// 現在のBGM選択状況
		/// </summary>
		private int PlayingBGMID = -1;

		/// <summary>
		/// ルーム用BGM変更のイベント
		/// IDが飛んでくる
		/// </summary>
		public event Action<int> OnBGMClicked;

		/// <summary>
		/// One sprite loader per icon slot, released before that slot loads again.
		/// </summary>
		private ContentsAssetLoadOperator<Sprite>[] iconAsset = new ContentsAssetLoadOperator<Sprite>[MAX_PAGE_ICON_NUM];

		/// <summary>
		/// ウィンドウ状況
		/// </summary>
		public bool IsOpenWindow => isWindowOpen;

		/// <summary>
		/// 初めに実施
		/// </summary>
		void Start()
		{
			//ログの出力の確認
			Debug.Log($"{GetType()} OnStart");
			BGMInitialize();
		}

		private void OnDestroy()
		{
			//ログの出力の確認
			Debug.Log($"{GetType()} OnDestroy");
			JukeboxFinalize();
			// Clears the event so no subscriber is called through this object after it is
			// destroyed.
			OnBGMClicked = null;
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public void BGMInitialize()
		{
			//BGMデータの取得
			var masterData = MasterDataManager.LoadMasterData();

			//プレイヤー情報の読込が終わってからの実行

			PlayingBGMID = -1;

            // Only owned tracks are listed; any other track in master data never gets a slot.
            BGMData = new List<BGMItemParam>();
			foreach (var data in masterData.Bgm.param)
			{
				{
					//所持しているか
					if (UserData.XrpcDataManager.Instance.PossessionData.GetBGMPossession(data.id))
					{
						BGMData.Add(data);
					}
				}
			}

			// Ascending by sortID, so the paging order follows sortID rather than master data
			// order.
			BGMData.Sort((a, b) =>
			{
				return a.sortID - b.sortID;
			});

			//表示数
			totalBGMNum = BGMData.Count;

			PageNum = 0;
			// Ceiling division: 13 tracks give 2 + 1 = 3 pages, 12 give 2, and none give 0.
			PageMax = totalBGMNum / MAX_PAGE_ICON_NUM + (totalBGMNum % MAX_PAGE_ICON_NUM > 0 ? 1 : 0);

			// Animator signals can page backward, page forward and restart the arrows, alongside
			// the arrow buttons.
			m_AnimEvent.Subscribe(AnimationEventManager.AnimationSignal.SIGNAL_1, BGMUpdatePrev);
			m_AnimEvent.Subscribe(AnimationEventManager.AnimationSignal.SIGNAL_2, BGMUpdateNext);
			m_AnimEvent.Subscribe(AnimationEventManager.AnimationSignal.SIGNAL_3, BGMUpdateFinish);

			//表示
			BGMUpdate(PageNum);

			//矢印を動かしておく
			BGMUpdateFinish();

			// Starts closed with nothing selected; this clears any marks that icon loads have
			// already set.
			isWindowOpen = false;
			closeButtonImage.SetActive(isWindowOpen);
			PlayingBGMID = -1;
			foreach (var select in imgSelected)
			{
				select.enabled = false;
			}

			// Forcing false first makes SetBGMAvailable(true) see a change, so the button and the
			// disable image are refreshed.
			isAvailable = false;
			SetBGMAvailable(true);
		}

		/// <summary>
		/// 終了時処理
		/// </summary>
		public void JukeboxFinalize()
		{
			//ボタンを非表示
			this.gameObject.SetActive(false);

			//覚えているものがあったら消す
			if (iconAsset != null)
			{
				for (int i = 0; i < iconAsset.Length; i++)
				{
					if (iconAsset[i] != null)
					{
						iconAsset[i].Release();
						iconAsset[i] = null;
					}
				}
				// With the array set to null here, BGMUpdate must not run again on this object.
				iconAsset = null;
			}
		}

		/// <summary>
		/// Acts only when the value changes, so passing the current value does nothing. Disabling
		/// plays the close animation, but isWindowOpen and the close image keep their values.
		/// </summary>
		public void SetBGMAvailable(bool available)
		{
			if (isAvailable != available)
			{
				isAvailable = available;
				disableButtonImage.SetActive(!isAvailable);
				BGMButton.interactable = isAvailable;

				if (isAvailable == false)
				{
					WindowOpenAction(isAvailable);
				}
			}
		}

		/// <summary>
		/// 開く閉じるを切り替える
		/// </summary>
		public void OnPressWindowButton()
		{
			if (isAvailable == false)
			{
				return;
			}

			// The new state is the opposite of the current one, and it is sent to the server
			// before the window changes.
			var isOpen = !isWindowOpen;

			//サーバーにプレイヤーデータを送る
			XrpcDataManager.Instance.UserCustomize.SetMatchingBGMOpen(isOpen);

			WindowOpen(isOpen);
			// When opening while the emote window is open, that window is closed and its closed
			// state is sent to the server too.
			if (emote.IsOpenWindow & isOpen)
			{
				XrpcDataManager.Instance.UserCustomize.SetMatchingEmoteOpen(!isOpen);
				emote.WindowOpen(!isOpen);
			}

			// The open or close sound follows the new state.
			WindowOpenSE(isOpen);
		}

		/// <summary>
		/// 決定のボタンを押したとき
		/// </summary>
		public void OnPressConfigButton()
		{
			if (isAvailable == false)
			{
				return;
			}

			//何も選択していない場合
			if (PlayingBGMID == -1)
			{
				return;
			}

			UJKAudio.PlaySfx("SFX_SYS_INPUT1");

			//サーバーにプレイヤーデータを送る
			XrpcDataManager.Instance.UserCustomize.SetSelectBGM(PlayingBGMID);
		}

		/// <summary>
		/// 窓の開閉
		/// </summary>
		/// <param name="isOpen"></param>
		public void OnWindowOpen(bool isOpen)
		{
			if (isAvailable == false)
			{
				return;
			}

			// Unlike OnPressWindowButton, this sets the state directly, with no server update and
			// no sound, and closes the emote window without telling the server.
			WindowOpen(isOpen);
			if (emote.IsOpenWindow & isOpen)
			{
				emote.WindowOpen(!isOpen);
			}
		}

		/// <summary>
		/// 窓の開くときになるSE
		/// </summary>
		/// <param name="isOpen"></param>
		private void WindowOpenSE(bool isOpen)
		{
			if (isOpen)
			{
				UJKAudio.PlaySfx("SFX_SYS_WINDOW1");
			}
			else
			{
				UJKAudio.PlaySfx("SFX_SYS_WINDOW2");
			}
		}

		/// <summary>
		/// 窓を開け閉めする
		/// </summary>
		/// <param name="isOpen"></param>
		public void WindowOpen(bool isOpen)
		{
			// 過去のコードと重複しているが、
			// 何度もキー入力をしてアニメーションが再生できないバグを修正するため追加
			WindowOpenAction(isOpen);

			// The flag is stored after the animator call, and the close image follows the same
			// flag.
			isWindowOpen = isOpen;
			closeButtonImage.SetActive(isOpen);
		}

		/// <summary>
		/// アニメーションの起動
		/// </summary>
		/// <param name="isOpen"></param>
		private void WindowOpenAction(bool isOpen)
		{
			if (isOpen)
			{
				animWindow.SetBool("open", true);
			}
			else
			{
				animWindow.SetBool("open", false);
			}
		}

        /// <summary>
        /// 右矢印を押した時に呼ばれる
        /// </summary>
        public void OnPressNext()
        {
            if(!this.isWindowOpen)
            {
                return;
            }

            if(!this.isAvailable)
            {
                return;
            }

            // The page changes right away; the trigger only plays the arrow's press animation.
            animArrowNext.SetTrigger("move");
            UJKAudio.PlaySfx("SFX_SYS_INPUT6");
            BGMUpdateNext();
        }

        /// <summary>
        /// 左矢印を押した時に呼ばれる
        /// </summary>
        public void OnPressPrev()
        {
            if(!isWindowOpen)
            {
                return;
            }

            if(!isAvailable)
            {
                return;
            }

            animArrowPrev.SetTrigger("move");
            UJKAudio.PlaySfx("SFX_SYS_INPUT6");
            BGMUpdatePrev();
        }

		/// <summary>
		/// 表示しているアイコンを押したら実施
		/// </summary>
		/// <param name="index"></param>
		public void OnPressIcon(int index)
		{
			//開いていない場合は実施しない
			if (isWindowOpen == false)
			{
				return;
			}

			//有効ではない場合は実施しない
			if (isAvailable == false)
			{
				return;
			}

			// Slot index maps to the list by page*6+index; the modulo wraps slots past the end
			// onto earlier tracks. An empty list has no track to press.
			if (BGMData.Count == 0)
			{
				return;
			}
			// Example: page 1, slot 2 with 10 tracks picks index 8; with 7 tracks, 8 % 7 picks
			// index 1.
			var data = BGMData[(PageNum * MAX_PAGE_ICON_NUM + index) % BGMData.Count];

			Debug.Log($"OnPressIcon {index} => {data.id}");
			//押したアイテムがもう選択されている場合
			//それを消して再取得の形にする
			if (imgSelected[index].enabled == true)
			{
				// Pressing the marked slot clears the selection to -1 and disables confirm, so
				// OnBGMClicked then carries -1.
				PlayingBGMID = -1;
				imgSelected[index].enabled = false;
				configSettingActionButton.interactable = false;
			}
			else
			{
				//どれか一つ選んでおく
				foreach (var select in imgSelected)
				{
					select.enabled = false;
				}
				// Only one mark stays on, because every mark was cleared just above.
				PlayingBGMID = data.id;
				imgSelected[index].enabled = true;
				configSettingActionButton.interactable = true;
			}

			//ルームBGM変更の通知
			CallbackUtil.InvokeSafety(OnBGMClicked, PlayingBGMID);
		}

		private void BGMUpdateNext()
		{
			// Wraps forward: with 3 pages, page 2 goes to 0. PageMax of 0 leaves the page as it is.
			if (PageMax == 0)
			{
				return;
			}
			PageNum = (++PageNum) % PageMax;
			BGMUpdate(PageNum);
		}

		private void BGMUpdatePrev()
		{
			if (PageMax == 0)
			{
				return;
			}
			// The C# remainder keeps the sign: from page 0 with 3 pages, -1 % 3 is -1, which is
			// reset to the last page, 2.
			PageNum = (--PageNum) % PageMax;
			if (PageNum < 0)
			{
				PageNum = PageMax - 1;
			}
			BGMUpdate(PageNum);
		}

		private void BGMUpdateFinish()
		{
			//1ページの時は停止する
			if (PageMax == 1)
			{
				animArrowNext.SetTrigger("no");
				animArrowPrev.SetTrigger("no");
				return;
			}

			// Only exactly one page stops the arrows; zero pages or more keep them looping.
			animArrowNext.SetTrigger("loop");
			animArrowPrev.SetTrigger("loop");
		}

		private void BGMUpdate(int page)
		{
			// count goes up before each slot load and down in that load's callback, and the slot
			// pass runs whenever count returns to zero. When the loads finish later, this happens
			// once, after the last of the six reports back.
			int count = 0;
			//BGMすべてをロードし終わったあとに矢印などを動かすため
			for (int i = 0; i < MAX_PAGE_ICON_NUM; i++)
			{
				count++;
				LoadIcon(page, i, (int index) =>
				{
					count--;
					if (count <= 0)
					{
						for (int no = 0; no < objIcons.Length; no++)
						{
							//ページ最後で次のページの惑星が出てきてしまう現象
							if ((page * MAX_PAGE_ICON_NUM + no) >= totalBGMNum)
							{
								// Slots past the last track are hidden: on page 1 with 8 tracks,
								// slots 2 to 5 are off.
								objIcons[no].gameObject.SetActive(false);
							}
							else
							{
								objIcons[no].gameObject.SetActive(true);
							}
						}
						BGMUpdateFinish();
					}
				});
			}
			// The label is one-based, so page 0 shows 1.
			textPageNum.text = (++page).ToString();
			textPageMax.text = PageMax.ToString();
		}

		private void LoadIcon(int page, int index, Action<int> loadFinish)
		{
			var finish = new Action<int>((int a) =>
			{
				CallbackUtil.InvokeSafety(loadFinish, a);
			});

			//前のデータがあったら返却する
			if (iconAsset[index] != null)
			{
				iconAsset[index].Release();
				iconAsset[index] = null;
			}

			// With no tracks nothing is loaded, and the callback runs at once so BGMUpdate still
			// finishes.
			if (BGMData.Count == 0)
			{
				finish(index);
				return;
			}

			var data = BGMData[(page * MAX_PAGE_ICON_NUM + index) % BGMData.Count];
			var icon = imgIcons[index];
			// Confirm stays enabled only while a track is selected, and this is refreshed on every
			// slot load.
			configSettingActionButton.interactable = PlayingBGMID != -1;

			// The loader is stored so that the next load of this slot, or JukeboxFinalize, can
			// release it. The file name is the track's icon_path plus .png.
			iconAsset[index] = ContentsAssetLoader.LoadUIAsset<Sprite>("CDJacket", data.icon_path + ".png");
			iconAsset[index].completed += (CallbackReceiver<object, Sprite> _obj) =>
			{
				icon.sprite = _obj.result2;
				// The mark is matched by track id, so a selection shows again whenever its track
				// comes back into view.
				var isPlaying = data.id == PlayingBGMID;
				imgSelected[index].enabled = isPlaying;

				finish(index);
			};
		}
	}
}
