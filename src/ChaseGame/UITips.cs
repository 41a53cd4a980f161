/*
 * Shows a window of tips from master data, each with an icon, title, text and role marker.
 * Navigation works in two steps. Button presses and the Update timer only fire animator triggers,
 * while tipsIndex changes only in the handlers subscribed to SIGNAL_1 and SIGNAL_2 of the
 * AnimationEventManager, and SIGNAL_3 resets the arrows and timer. While the window is open, the
 * tip advances every changeTimer seconds, and each navigation restarts that countdown. Opening or
 * closing the window also saves its state in the user customization data.
 */
using System;
using ChaseGame.UserData;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace ChaseGame
{
    /// <summary>
    /// タイトル画面Tips演出
    /// </summary>
    public class UITips : MonoBehaviour
    {
        // init
        [SerializeField] private Animator animWindow;
        [SerializeField] private GameObject closeButtonImage;
        [SerializeField] private Animator animTips;
        [SerializeField] private Image imgIcon;
        [SerializeField] private TextMeshProUGUI textTitle;
        [SerializeField] private TextMeshProUGUI textTips;
        [SerializeField] private GameObject hitoIconObj;
        [SerializeField] private GameObject oniIconObj;
        [SerializeField] private Animator animArrowNext;
        [SerializeField] private Animator animArrowPrev;
        /// <summary>
        /// Seconds between automatic advances while the window is open, measured from lastUpdate.
        /// </summary>
        [SerializeField] private float changeTimer = 10.0f;
        [SerializeField] private AnimationEventManager m_AnimEvent;

        /// <summary>
        /// Stays -1 until TipsInitialize picks a random start index in 0..tipsCount-1.
        /// </summary>
        private int tipsIndex = -1;
        private int tipsCount = -1;

        /// <summary>
        /// The currently loaded icon; it is released before each new load and in TipsFinalize, so
        /// at most one is held.
        /// </summary>
        private ContentsAssetLoadOperator<Sprite> iconAsset;

        /// <summary>
        /// ウィンドウが開いているかどうか
        /// </summary>
        public bool IsOpenWindow
        {
            get { return isWindowOpen; }
        }

        private bool isWindowOpen;

        private TipsModel tipsData;

        /// <summary>
        /// Time.time of the last navigation or arrow reset; the automatic advance waits changeTimer
        /// seconds from this value.
        /// </summary>
        private float lastUpdate;

        private void Start()
        {
            Debug.Log(this.GetType() + " OnStart");

            TipsInitialize();
        }

        private void Update()
        {
            float now = Time.time;
            // 時間経過で次のTipsへ移動
            if (isWindowOpen && (now - lastUpdate > changeTimer))
            {
                // This only fires the animation; the index moves when the SIGNAL_2 handler runs.
                PressAnimStartNext();

                // Also reset inside PressAnimStartNext, so the next advance comes changeTimer
                // seconds after this one.
                lastUpdate = (now);
            }
        }

        private void OnDestroy()
        {
            Debug.Log(this.GetType() + " OnDestroy");

            TipsFinalize();
        }

        /// <summary>
        /// Tips演出初期処理
        /// </summary>
        public void TipsInitialize()
        {
            MasterDataManager masterData = MasterDataManager.LoadMasterData();
            tipsData = masterData.Tips;
            tipsCount = masterData.Tips.param.Count;
            // The int overload of Random.Range excludes the upper bound, so the start index is a
            // valid position for any non-empty tip list.
            tipsIndex = UnityEngine.Random.Range(0, tipsCount);

            hitoIconObj.SetActive(false);
            oniIconObj.SetActive(false);
            // Signal 1 goes back, 2 goes forward and 3 resets the arrows and timer; after startup,
            // these handlers are the only code that changes tipsIndex.
            m_AnimEvent.Subscribe(AnimationEventManager.AnimationSignal.SIGNAL_1, TipsUpdatePrev);
            m_AnimEvent.Subscribe(AnimationEventManager.AnimationSignal.SIGNAL_2, TipsUpdateNext);
            m_AnimEvent.Subscribe(AnimationEventManager.AnimationSignal.SIGNAL_3, TipsUpdateFinish);

            // Shows the first tip and puts the arrows in their loop state directly, without
            // waiting for animation signals.
            TipsUpdate(tipsIndex);
            TipsUpdateFinish();
            // The window starts closed, so nothing advances automatically until it is opened.
            isWindowOpen = false;
            closeButtonImage.SetActive(isWindowOpen);
        }

        /// <summary>
        /// Tips演出終了処理
        /// </summary>
        public void TipsFinalize()
        {
            // Deactivating the object also stops Update, so no further automatic advances are
            // requested.
            gameObject.SetActive(false);

            if (iconAsset != null)
            {
                iconAsset.Release();
                iconAsset = null;
            }
        }

        /// <summary>
        /// ウィンドウボタン押下コールバック
        /// </summary>
        public void OnPressWindowButton()
        {
            // Toggles from the stored state and plays the matching sound; OnWindowOpen below sets
            // a given state without any sound.
            bool isOpen = !isWindowOpen;
            WindowOpen(isOpen);
            WindowOpenSE(isOpen);
        }

        /// <summary>
        /// ウィンドウボタン押下
        /// </summary>
        /// <param name="isOpen">true:開く false:閉じる</param>
        public void OnWindowOpen(bool isOpen)
        {
            WindowOpen(isOpen);
        }


        /// <summary>
        /// 「次へ」ボタン押下コールバック
        /// </summary>
        public void OnPressNext()
        {
            PressAnimStartNext();
            UJKAudio.PlaySfx("SFX_SYS_INPUT6");
        }

        /// <summary>
        /// 「前へ」ボタン押下コールバック
        /// </summary>
        public void OnPressPrev()
        {
            // This mirrors PressAnimStartNext but goes backwards; the index changes in
            // TipsUpdatePrev once SIGNAL_1 is raised.
            animTips.SetTrigger("left");
            animArrowPrev.SetTrigger("move");
            lastUpdate = Time.time;
            UJKAudio.PlaySfx("SFX_SYS_INPUT6");
        }

        /// <summary>
        /// 「次へ」ボタン押下
        /// </summary>
        public void PressAnimStartNext()
        {
            animTips.SetTrigger("right");
            animArrowNext.SetTrigger("move");
            lastUpdate = Time.time;
        }

        /// <summary>
        /// 「次へ」ボタン押下
        /// </summary>
        private void TipsUpdateNext()
        {
            // Pre-increment then modulo wraps the last tip to the first, e.g. with 5 tips, index 4
            // becomes 0.
            tipsIndex = (++tipsIndex % tipsCount);
            TipsUpdate(tipsIndex);
        }

        /// <summary>
        /// 「前へ」ボタン押下
        /// </summary>
        private void TipsUpdatePrev()
        {
            tipsIndex = (--tipsIndex % tipsCount);
            // In C#, the remainder of -1 keeps its sign, so stepping back from 0 gives -1 here,
            // which wraps to tipsCount - 1, i.e. 4 with 5 tips.
            if (tipsIndex < 0)
            {
                tipsIndex = tipsCount - 1;
            }
            TipsUpdate(tipsIndex);
        }

        /// <summary>
        /// UI矢印アニメ更新
        /// </summary>
        private void TipsUpdateFinish()
        {
            // Resetting lastUpdate here delays the next automatic advance until changeTimer
            // seconds after the arrows return to their loop state.
            animArrowNext.SetTrigger("loop");
            animArrowPrev.SetTrigger("loop");
            lastUpdate = Time.time;
        }

        /// <summary>
        /// Tipsデータ更新
        /// </summary>
        private void TipsUpdate(int index)
        {
            TipsParam tipsParam = tipsData.param[index];
            // Title, text and role marker are set only after the icon finishes loading, so all
            // parts of a tip change together.
            LoadIcon(tipsParam.icon_path, () =>
           {
               textTitle.text = tipsParam.title;
               textTips.text = tipsParam.main_text;
               // Getter shows hitoIconObj, Chaser shows oniIconObj, and any other role hides both.
               if (tipsParam.role == GameConstants.Role.Getter)
               {
                   hitoIconObj.SetActive(true);
                   oniIconObj.SetActive(false);
               }
               else if (tipsParam.role == GameConstants.Role.Chaser)
               {
                   hitoIconObj.SetActive(false);
                   oniIconObj.SetActive(true);
               }
               else
               {
                   hitoIconObj.SetActive(false);
                   oniIconObj.SetActive(false);
               }
           });
        }

        private void LoadIcon(string path, global::System.Action loadFinish)
        {
            var finish = new Action(() =>
            {
                loadFinish.InvokeSafety();
            });
            // 以前のが残ってたら消す
            if (iconAsset != null)
            {
                // The previous icon is released before the next is requested, so two icons are
                // never held at once.
                iconAsset.Release();
                iconAsset = null;
            }
            iconAsset = ContentsAssetLoader.LoadUIAsset<Sprite>("TipsIcon", path + ".png");
            iconAsset.completed += _obj =>
            {
                // The sprite is assigned before loadFinish runs, so the icon is already in place
                // when the text is filled in.
                imgIcon.sprite = _obj.result2;
                finish();
            };
        }

        /// <summary>
        /// ウィンドウ開閉
        /// </summary>
        /// <param name="isOpen">true:開く false:閉じる</param>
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
        /// ウィンドウ開閉
        /// </summary>
        /// <param name="isOpen">true:開く false:閉じる</param>
        private void WindowOpen(bool isOpen)
        {
            WindowOpenAction(isOpen);
            isWindowOpen = isOpen;
            // The state is saved every time, even when OnWindowOpen is called with the state the
            // window already has.
            XrpcDataManager.Instance.UserCustomize.SetMatchingTipsOpen(isOpen);
            closeButtonImage.SetActive(isOpen);
        }

        /// <summary>
        /// ウィンドウ開閉演出
        /// </summary>
        private void WindowOpenAction(bool isOpen)
        {
            if (isOpen)
            {
                animWindow.SetTrigger("open");
            }
            else
            {
                animWindow.SetTrigger("close");
            }
        }

    }
}
