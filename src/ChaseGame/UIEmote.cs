/*
 * Builds a paged picker from the emotes the user owns, with six icon slots per page and one sprite
 * loader per slot. A press on a slot raises OnEmoteClicked with that emote's ID. Pages turn either
 * from the arrow buttons or from animation signals on m_AnimEvent: 1 goes to the previous page, 2
 * to the next, and 3 refreshes the arrow state. Input works only while the window is open and
 * SetEmoteAvailable(true) has been called. Opening the window through the button or OnWindowOpen
 * closes an open jukebox window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ChaseGame.UserData;

namespace ChaseGame
{
    public class UIEmote : MonoBehaviour
    {
        [SerializeField] private UIJukebox jukebox;
        [SerializeField] private Animator animWindow;
        [SerializeField] private GameObject closeButtonImage;
        [SerializeField] private Button EmoteButton;
        [SerializeField] private GameObject disableButtonImage;
        [SerializeField] private Animator animEmote;
        [SerializeField] private AnimationEventManager m_AnimEvent;
        [SerializeField] private Image[] imgIcons;
        [SerializeField] private GameObject[] objIcons;
        [SerializeField] private TextMeshProUGUI textPageNum;
        [SerializeField] private TextMeshProUGUI textPageMax;
        [SerializeField] private Animator animArrowNext;
        [SerializeField] private Animator animArrowPrev;
        [SerializeField] private int DebugEmoteCount;

        public bool IsOpenWindow { get { return isWindowOpen; } }
        public event global::System.Action<int> OnEmoteClicked;

        private const int MAX_PAGE_ICON_NUM = 6;
        private bool isWindowOpen = false;
        private bool isAvailable = false;
        /// <summary>
        /// Holds one loader per icon slot. Each is released before its slot loads again, and all
        /// are released in EmoteFinalize.
        /// </summary>
        ContentsAssetLoadOperator<Sprite>[] iconAsset = new ContentsAssetLoadOperator<Sprite>[MAX_PAGE_ICON_NUM];

        private List<EmoteParam> EmoteData;
        private int totalEmoteNum;
        private int PageNum;
        private int PageMax;

		void Start()
		{
			Debug.Log(string.Format("{0} OnStart", GetType()));
            EmoteInitialize();
		}

		void OnDestroy()
		{
			Debug.Log(string.Format("{0} OnDestroy", GetType()));
            EmoteFinalize();
            OnEmoteClicked = null;
		}

        public void EmoteInitialize()
        {
            MasterDataManager masterDataManagerInstance = MasterDataManager.LoadMasterData();
            EmoteData = new List<EmoteParam>();

            // 所持しているエモートのみEmoteDataに格納する
            foreach (EmoteParam emote in masterDataManagerInstance.Emote.param)
            {
                if (XrpcDataManager.Instance.PossessionData.GetEmotePossession(emote.id))
                {
                    EmoteData.Add(emote);
                }
            }
            totalEmoteNum = EmoteData.Count;
            PageNum = 0;
            // Ceiling division: 13 owned emotes give 13 / 6 = 2, plus 1 for the remainder, so 3
            // pages. Twelve give exactly 2, and none give 0, which the page-turn methods check
            // for.
            PageMax = totalEmoteNum / MAX_PAGE_ICON_NUM + (totalEmoteNum % MAX_PAGE_ICON_NUM > 0 ? 1 : 0);

            m_AnimEvent.Subscribe(AnimationEventManager.AnimationSignal.SIGNAL_1, EmoteUpdatePrev);
            m_AnimEvent.Subscribe(AnimationEventManager.AnimationSignal.SIGNAL_2, EmoteUpdateNext);
            m_AnimEvent.Subscribe(AnimationEventManager.AnimationSignal.SIGNAL_3, EmoteUpdateFinish);
            EmoteUpdate(PageNum);
            // Sets the arrow animation from PageMax right away, because EmoteUpdate calls it again
            // only once its loads complete.
            EmoteUpdateFinish();

            // Starts closed and unavailable; the caller enables input through SetEmoteAvailable.
            isWindowOpen = false;
            closeButtonImage.SetActive(isWindowOpen);
            isAvailable = false;
        }

        public void EmoteFinalize()
        {
            // Deactivates the object before releasing the loaders. The array is then set to null,
            // so LoadIcon must not run after this.
            gameObject.SetActive(false);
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
                iconAsset = null;
            }
        }

        public void SetEmoteAvailable(bool available)
        {
            // Only a change of state reaches the animator, so repeated calls with the same value
            // do nothing.
            if (isAvailable != available)
            {
                isAvailable = available;
                UpdateAvailable(isAvailable, isWindowOpen);
            }
        }

        private void UpdateAvailable(bool isAvailable, bool isOpen)
        {
            // If availability returns while the window was open, the window reopens. If
            // availability is lost, the window closes, but isWindowOpen keeps its value so the
            // window can reopen later.
            if (isAvailable && isOpen)
            {
                animWindow.SetBool("open", true);
            }
            else if (!isAvailable)
            {
                animWindow.SetBool("open", false);
            }
            disableButtonImage.SetActive(!isAvailable);
            EmoteButton.interactable = isAvailable;
        }

        public void OnPressWindowButton()
        {
            if (!isAvailable) return;

            // Toggles the state and stores it in the user's customize data. If both windows would
            // now be open, it closes the jukebox and stores that state too.
            bool isOpen = !isWindowOpen;
            XrpcDataManager.Instance.UserCustomize.SetMatchingEmoteOpen(isOpen);
            WindowOpen(isOpen);

            if (jukebox.IsOpenWindow && isOpen)
            {
                XrpcDataManager.Instance.UserCustomize.SetMatchingBGMOpen(!isOpen);
                jukebox.WindowOpen(!isOpen);
            }

            WindowOpenSE(isOpen);
        }

        /// <summary>
        /// Same exclusion as OnPressWindowButton, but it neither saves the state nor plays a sound.
        /// </summary>
        public void OnWindowOpen(bool isOpen)
        {
            if (!isAvailable) return;

            WindowOpen(isOpen);
            if (jukebox.IsOpenWindow && isOpen)
            {
                jukebox.WindowOpen(!isOpen);
            }
        }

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

        public void WindowOpen(bool isOpen)
        {
            WindowOpenAction(isOpen);

            isWindowOpen = isOpen;
            closeButtonImage.SetActive(isOpen);
        }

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

        public void OnPressNext()
        {
            if (!isWindowOpen || !isAvailable) return;
            animArrowNext.SetTrigger("move");

            UJKAudio.PlaySfx("SFX_SYS_INPUT6");

            // The arrow animation and sound come first, and then the page changes at once.
            EmoteUpdateNext();
        }

        public void OnPressPrev()
        {
            if (!isWindowOpen || !isAvailable) return;
            animArrowPrev.SetTrigger("move");

            UJKAudio.PlaySfx("SFX_SYS_INPUT6");

            EmoteUpdatePrev();
        }



        public void OnPressIcon(int index)
        {
            if (!isWindowOpen || !isAvailable) return;

            // The modulo wraps indexes past the end: with 13 emotes, page index 2 and slot 2 give
            // (12 + 2) % 13 = 1.
            EmoteParam emote = EmoteData[(PageNum * MAX_PAGE_ICON_NUM + index) % EmoteData.Count];
            Debug.Log(string.Format("OnPressIcon {0} => {1}", index, emote.id));
            CallbackUtil.InvokeSafety(OnEmoteClicked, emote.id);
        }

        private void EmoteUpdateNext()
        {
            if (PageMax == 0)
            {
                return;
            }
            // Wraps forward: with 3 pages, page 2 goes to 0.
            PageNum = (++PageNum) % PageMax;
            EmoteUpdate(PageNum);
        }

        private void EmoteUpdatePrev()
        {
            if (PageMax == 0)
            {
                return;
            }
            PageNum = (--PageNum) % PageMax;
            // The C# remainder keeps the sign, so page 0 gives -1 % 3 = -1, which is then mapped
            // to the last page, 2.
            if (PageNum < 0) PageNum = PageMax - 1;
            EmoteUpdate(PageNum);
        }

        private void EmoteUpdateFinish()
        {
            // A single page has nothing to turn to, so both arrows get "no". Any other count,
            // including zero, gets "loop".
            if (PageMax == 1)
            {
                animArrowNext.SetTrigger("no");
                animArrowPrev.SetTrigger("no");
            }
            else
            {
                animArrowNext.SetTrigger("loop");
                animArrowPrev.SetTrigger("loop");
            }
        }

        private void EmoteUpdate(int page)
        {
            // Counts the loads still pending. Each slot adds one before its load starts, and its
            // callback subtracts one. The slot visibility pass and the arrow update run when the
            // count reaches zero.
            int count = 0;

            for (int i = 0; i < MAX_PAGE_ICON_NUM; i++)
            {
                count++;
                LoadIcon(page, i, (index) =>
                {
                    count--;
                    if (count <= 0)
                    {
                        for (int j = 0; j < objIcons.Length; j++)
                        {
                            // Slots past the owned total are hidden: with 13 emotes, page index 2
                            // shows only slot 0, since 12 < 13.
                            if (page * MAX_PAGE_ICON_NUM + j >= totalEmoteNum)
                            {
                                objIcons[j].SetActive(false);
                            }
                            else
                            {
                                objIcons[j].SetActive(true);
                            }
                        }
                        EmoteUpdateFinish();
                    }
                });
            }

            // Page numbers are shown one-based.
            textPageNum.text = (page + 1).ToString();
            textPageMax.text = PageMax.ToString();
        }
        
        private void LoadIcon(int page, int index, global::System.Action<int> loadFinish)
        {
            // Wraps loadFinish so the call goes through InvokeSafety rather than invoking the
            // delegate directly.
            global::System.Action<int> finish = (a) =>
                {
                    CallbackUtil.InvokeSafety(loadFinish, a);
                };

            if (iconAsset[index] != null)
            {
                iconAsset[index].Release();
                iconAsset[index] = null;
            }

            // With no owned emotes nothing is loaded, and the slot reports itself done at once.
            if (EmoteData.Count == 0)
            {
                finish(index);
                return;
            }

            EmoteParam emote = EmoteData[(page * MAX_PAGE_ICON_NUM + index) % EmoteData.Count];
            Image icon = imgIcons[index];

            iconAsset[index] = ContentsAssetLoader.LoadUIAsset<Sprite>("Emote", emote.icon_path + ".png");
            // The slot's Image is captured before the load so the sprite lands in the right slot;
            // the loaded sprite is read from result2.
            iconAsset[index].completed += (obj) =>
            {
                icon.sprite = obj.result2;
                finish(index);
            };
        }
    }

}
