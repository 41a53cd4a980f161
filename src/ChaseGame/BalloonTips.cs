/*
 * Drives one floating hint balloon that shows the master-data entries of a single kind one at a
 * time. SetVisible plays the "in" and "out" triggers on the balloon animator. Update and the press
 * methods only fire "left"/"right" on a second animator, whose AnimationEventManager signals call
 * the three BalloonTipsUpdate methods that move the index and restart the timer. Every public
 * entry point is a no-op until TipsInitialize has found at least one entry. TipsFinalize releases
 * the sprite and destroys the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

namespace ChaseGame
{
    /// <summary>
    /// ふきだしチップスアイテム管理
    /// </summary>
    public class BalloonTips : MonoBehaviour
    {
        public enum InfoType
        {
            None = 0,
            Shutter = 1,
            WarpPoint = 2,
            JumpPoint = 3,
            ItemBox = 4,
        }
        public InfoType Info { get; private set; }
        public bool Visible { get; private set; }
        public bool Open { get; private set; }

        [SerializeField] private Transform m_canvas;
        private Transform m_camera;

        [SerializeField] private Animator m_AnimHukidashi;

        [SerializeField] private Animator m_AnimHukidashiChange;
        [SerializeField] private AnimationEventManager m_AnimHukidashiChangeEvent;

        [SerializeField] private UnityEngine.UI.Image m_ImgHint;
        [SerializeField] private TextMeshProUGUI m_TextTitle;
        [SerializeField] private TextMeshProUGUI m_TextInfo;

        public Transform CameraTransform
        {
            get
            {
                return m_camera;
            }
            set
            {
                m_camera = value;
            }
        }

        private float baseYpos;
        private bool m_Initialized = false;
        private List<BalloonTipsModel.Param> data;
        private ContentsAssetLoadOperator<Sprite> imageAsset;

        /// <summary>
        /// Seconds an entry stays on screen before Update advances to the next one; set by
        /// UpdateParam(offset, scale, timer).
        /// </summary>
        private float changeTimer;
        private float lastUpdate;
        private int index;
        private GameObject self;

        public void TipsInitialize(InfoType info, float offset, float scale, float timer, Transform camTransform = null)
        {
            // Without an explicit camera the main camera is used; if there is none, m_camera keeps
            // its previous value, and LateUpdate stops turning the balloon while it is null.
            if (camTransform == null)
            {
                if (Camera.main != null)
                {
                    m_camera = Camera.main.transform;
                }
            }
            else
            {
                m_camera = camTransform;
            }

            self = this.gameObject;

            data = new List<BalloonTipsModel.Param>();
            var masterData = MasterDataManager.LoadMasterData().BalloonTips.param;
            for (int i = 0; i < masterData.Count; ++i)
            {
                if (masterData[i].type != (int)InfoType.None
                    && (int)info == masterData[i].type)
                {
                    data.Add(masterData[i]);
                }
            }

            // With no matching entry the method returns before m_Initialized is set, so the
            // balloon stays inert: no subscriptions, no visibility changes, and Update does
            // nothing.
            if (data.Count <= 0)
            {
                return;
            }

            // Set before the two UpdateParam calls below, because both return at once while it is
            // false.
            m_Initialized = true;

            // アニメーションイベントを受け取り、Tips内容を変更する
            m_AnimHukidashiChangeEvent.Subscribe(AnimationEventManager.AnimationSignal.SIGNAL_1, BalloonTipsUpdatePrev);
            m_AnimHukidashiChangeEvent.Subscribe(AnimationEventManager.AnimationSignal.SIGNAL_2, BalloonTipsUpdateNext);
            m_AnimHukidashiChangeEvent.Subscribe(AnimationEventManager.AnimationSignal.SIGNAL_3, BalloonTipsUpdateFinish);

            Info = info;
            Visible = false;
            Open = false;

            // The starting local y is kept so offsets apply to it rather than stacking; e.g. base
            // 1 with offset 2 gives 3 however often UpdateParam is called.
            baseYpos = gameObject.transform.localPosition.y;
            UpdateParam(data[index].title, data[index].info_text, data[index].image_path);
            UpdateParam(offset, scale, timer);
        }

        public void TipsFinalize()
        {
            data = null;

            if (imageAsset != null)
            {
                imageAsset.Release();
                imageAsset = null;
            }

            if (self != null)
            {
                Destroy(self);
                self = null;
            }
        }

        private void Update()
        {
            if (m_Initialized == false) return;

            // 複数Tipsがあれば時間により切替を行う
            if (Visible)
            {
                // A single entry is never cycled. With several, once changeTimer seconds have
                // passed the slide animation starts and lastUpdate is reset here; the index itself
                // changes only when the animation raises its signal.
                if (data.Count > 1)
                {
                    if (Time.time - lastUpdate > changeTimer)
                    {
                        OnPressNext();
                        lastUpdate = Time.time;
                    }
                }
            }
        }

        // カメラを向いて、絶対に上になり続ける
        private void LateUpdate()
        {
            if (m_Initialized == false) return;

            if (m_camera != null)
            {
                // The camera's local rotation becomes this object's world rotation, so the balloon
                // faces the way the camera does.
                transform.rotation = m_camera.localRotation;
            }
        }

        private void OnDestroy()
        {
            m_camera = null;
            m_Initialized = false;
        }

        public void SetVisible(bool isVisible, bool isNG = false)
        {
            if (m_Initialized == false) return;

            Open = isVisible;

            if (Open)
            {
                // A request to open while flagged NG sends an already shown balloon out, but Open
                // stays true, so a later call with isNG false brings it back in.
                if (Visible && isNG)
                {
                    m_AnimHukidashi.SetTrigger("out");
                    Visible = false;
                    return;
                }

                if (Visible == false && isNG == false)
                {
                    m_AnimHukidashi.SetTrigger("in");
                    Visible = true;
                    index = 0;
                    lastUpdate = Time.time;
                    return;
                }
            }
            else
            {
                if (Visible)
                {
                    m_AnimHukidashi.SetTrigger("out");
                    Visible = false;
                    return;
                }
            }

            // 該当しない: 非表示、非強制
        }

        public void UpdateParam(string title, string main_text, string icon_path = null)
        {
            if (m_Initialized == false) return;

            // With an icon path the sprite loads asynchronously, and title and text are written
            // only in the completion callback, so the previous entry's text stays until the sprite
            // arrives.
            if (string.IsNullOrEmpty(icon_path) == false)
            {
                imageAsset = ContentsAssetLoader.LoadUIAsset<Sprite>("Matching", icon_path);
                imageAsset.completed += _aop =>
                    {
                        m_ImgHint.sprite = imageAsset.resource;
                        m_ImgHint.gameObject.SetActive(true);
                        m_TextTitle.text = title;
                        m_TextInfo.text = main_text;
                    };
            }
            else
            {
                // 画像が不要
                m_ImgHint.gameObject.SetActive(false);

                m_TextTitle.text = title;
                m_TextInfo.text = main_text;
            }
        }

        public void UpdateParam(float offset, float scale, float timer)
        {
            if (m_Initialized == false) return;

            gameObject.transform.localPosition = new Vector3(
                gameObject.transform.localPosition.x,
                baseYpos + offset,
                gameObject.transform.localPosition.z
            );
            var bS = transform.lossyScale;
            var mS = transform.localScale;
            // Dividing local by lossy scale cancels the scale inherited from parents before
            // applying the requested factor; e.g. local 1, lossy 2 and scale 1.5 give 0.75 on that
            // axis.
            m_canvas.localScale = new Vector3(mS.x / bS.x * scale, mS.y / bS.y * scale, mS.z / bS.z * scale);
            
            changeTimer = timer;
        }

        public void OnPressNext()
        {
            m_AnimHukidashiChange.SetTrigger("right");
        }

        public void OnPressPrev()
        {
            m_AnimHukidashiChange.SetTrigger("left");
        }

        private void BalloonTipsUpdateNext()
        {
            // Wraps forward: with 3 entries, index 2 becomes 3, and 3 % 3 = 0.
            index = ++index % data.Count;
            UpdateParam(data[index].title, data[index].info_text, data[index].image_path);
        }

        private void BalloonTipsUpdatePrev()
        {
            // C# remainder keeps the sign, so from index 0 the value is -1 % 3 = -1, and the check
            // below wraps it to the last entry.
            index = --index % data.Count;
            if (index < 0)
            {
                index = data.Count - 1;
            }
            UpdateParam(data[index].title, data[index].info_text, data[index].image_path);
        }

        private void BalloonTipsUpdateFinish()
        {
            // Raised when the slide animation ends, so the next automatic switch waits a full
            // changeTimer measured from the end of the animation.
            lastUpdate = Time.time;
        }
    };
}
