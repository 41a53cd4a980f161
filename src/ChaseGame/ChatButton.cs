/*
 * Shows one in-game chat button whose icon and caption sprites depend on the player's role, with a
 * separate chat id for each of the two roles. Init resolves both ids through master data and
 * releases and reloads a role's sprite assets only when its id changes. It then calls SetIcon once
 * every started load has finished. SetIcon applies the current role's sprites and allows clicks
 * only when that role's chat id is positive and both its assets are present. A click reports the
 * button index, role and id to the listener registered by Init, then shows the id in the selected
 * balloon with a callback that plays its voice.
 */
using UnityEngine;
using ChaseGame.UserData;
using UnityEngine.UI;
using System;

namespace ChaseGame
{
    /// <summary>
    /// ゲーム中に使用することができる、チャットボタンのUI。
    /// </summary>
    public class ChatButton : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private Image text;
        [SerializeField] private Button button;
        /// <summary>
        /// Placeholders used by Init before loads start, and by SetIcon for any asset whose
        /// operator is null.
        /// </summary>
        [SerializeField] private Sprite InvalidIconSprite;
        [SerializeField] private Sprite InvalidTextSprite;
        /// <summary>
        /// Init copies one of these two balloons into select_chat, depending on isSakasamaSolo.
        /// </summary>
        [SerializeField] private UIChatBalloon chat;
        [SerializeField] private UIChatBalloon sakasama_solo_chat;
        [SerializeField] private Image base_normal;
        [SerializeField] private Image base_disabled;
        /// <summary>
        /// -1 means unset. Any id of zero or below leaves the button with nothing to send, because
        /// SetIcon and OnClick both test 0 &lt; id. Init compares against these values to decide
        /// whether to reload.
        /// </summary>
        int chatIdHito = -1;
        int chatIdOni = -1;
        /// <summary>
        /// Passed unchanged to listeners as the first argument on click.
        /// </summary>
        int buttonIndex = 0;
        /// <summary>
        /// Role read by SetIcon and OnClick; only SetIcon changes it.
        /// </summary>
        GameConstants.Role role = GameConstants.Role.Getter;
        /// <summary>
        /// One operator per role and sprite kind; null means no asset for that slot. Init releases
        /// each before replacing it, and Fin releases all four.
        /// </summary>
        private ContentsAssetLoadOperator<Sprite> m_ButtonImageAssetHito;
        private ContentsAssetLoadOperator<Sprite> m_ButtonImageAssetOni;
        private ContentsAssetLoadOperator<Sprite> m_ButtonTextAssetHito;
        private ContentsAssetLoadOperator<Sprite> m_ButtonTextAssetOni;

        /// <summary>
        /// ボタンが押された際の通知を受け取るためのリスナーを追加する。
        /// </summary>
        /// <param name="call">リスナー</param>
        public void AddListener(Action<int, GameConstants.Role, int> call)
        {
            // A null listener is ignored, so Init can pass a null call and end up with no listener
            // at all.
            if (call != null)
            {
                m_OnChatClick += call;
            }
        }

        /// <summary>
        /// アイコン画像をセットする。
        /// 又、セット後にボタンを使用可能状態にする。
        /// </summary>
        /// <param name="role">パーツをセットするための役職</param>
        public void SetIcon(GameConstants.Role role, bool isBlankEnable = false)
        {
            // The role is stored even when assets are missing, so OnClick and later load
            // completions use it.
            this.role = role;

            if (role == GameConstants.Role.Getter)
            {
                icon.sprite = m_ButtonImageAssetHito != null ? m_ButtonImageAssetHito.resource : InvalidIconSprite;
                text.sprite = m_ButtonTextAssetHito != null ? m_ButtonTextAssetHito.resource : InvalidTextSprite;
                // Example: with both Getter assets loaded and chatIdHito 5, both flags are true
                // and the button becomes interactable; with chatIdHito -1 it stays off.
                enableInner = m_ButtonImageAssetHito != null && m_ButtonTextAssetHito != null;
                enableInteractable = 0 < chatIdHito;
            }
            else
            {
                icon.sprite = m_ButtonImageAssetOni != null ? m_ButtonImageAssetOni.resource : InvalidIconSprite;
                text.sprite = m_ButtonTextAssetOni != null ? m_ButtonTextAssetOni.resource : InvalidTextSprite;
                enableInner = m_ButtonImageAssetOni != null && m_ButtonTextAssetOni != null;
                enableInteractable = 0 < chatIdOni;
            }
            button.interactable = enableInteractable && enableInner;

            // isBlankEnable makes the button touchable regardless of the checks above, but OnClick
            // still sends nothing while the role's id is not positive.
            if(isBlankEnable)
            {
                button.interactable = true;
            }
        }

        /// <summary>
        /// ボタンを押したときに呼ばれるイベント。
        /// </summary>
        private void OnClick()
        {
            // A click for a role whose id is zero or below is swallowed without notifying
            // listeners or showing a balloon.
            if (role == GameConstants.Role.Getter)
            {
                if (0 < chatIdHito)
                {
                    // Listeners are notified before the balloon is shown; select_chat stays null
                    // until Init has run.
                    CallbackUtil.InvokeSafety(m_OnChatClick, buttonIndex, role, chatIdHito);
                    if (select_chat != null)
                    {
                        select_chat.ShowChat(chatIdHito, () =>
                        {
                            ChatVoice.Play(chatIdHito);
                        });
                    }
                }
            }
            else
            {
                if (0 < chatIdOni)
                {
                    CallbackUtil.InvokeSafety(m_OnChatClick, buttonIndex, role, chatIdOni);
                    if (select_chat != null)
                    {
                        select_chat.ShowChat(chatIdOni, () =>
                        {
                            ChatVoice.Play(chatIdOni);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// 初期化処理。
        /// </summary>
        /// <param name="chatIdHito">ゲッター側のチャットID</param>
        /// <param name="chatIdOni">チェイサー側のチャットID</param>
        /// <param name="buttonIndex">サーバに送信するボタン番号</param>
        /// <param name="call">ボタンを押した時のインベントを追加する</param>
        /// <param name="isBlankEnable">チャットが押せないときもタッチを有効にするか</param>
        public void Init(int chatIdHito, int chatIdOni, int buttonIndex, Action<int, GameConstants.Role, int> call, bool isBlankEnable = false ,bool isSakasamaSolo = false)
        {
            Debug.Log(string.Format("{0} bIdx:{1} gId:{2} cId:{3}", this.GetType(), buttonIndex, chatIdHito, chatIdOni));
            this.buttonIndex = buttonIndex;

            // Loads are redone when either id changed, and also when both are -1. That pair
            // matches the initial field values, so without this check a first Init with no chats
            // would skip the reset below.
            if (this.chatIdHito != chatIdHito || this.chatIdOni != chatIdOni || (chatIdHito == -1 && chatIdOni == -1))
            {
                MasterDataManager masterDataManager = MasterDataManager.LoadMasterData();
                ChatDataParam chatDataHito = masterDataManager.ChatData.Find(chatIdHito);
                ChatDataParam chatDataOni = masterDataManager.ChatData.Find(chatIdOni);

                int loadEndCount = 0;
                int loadCount = 0;
                // SetIcon runs only once every started load has completed. If both ids change and
                // both exist in master data, loadCount is 4 and the fourth completion applies the
                // icon. If nothing is loaded, the icon is applied at once after the loads below.
                Action<CallbackReceiver<object, Sprite>> completedCallback = _obj =>
                {
                    if (++loadEndCount == loadCount)
                    {
                        // role here is the field, so the icon uses whichever role is current when
                        // the last load finishes, not the role at Init time.
                        SetIcon(role, isBlankEnable);
                    }
                };

                // The button is reset to placeholders and made non-interactable up front, so stale
                // sprites can't be clicked while loads are in flight.
                icon.sprite = InvalidIconSprite;
                text.sprite = InvalidTextSprite;
                enableInner = false;
                enableInteractable = false;
                button.interactable = enableInteractable && enableInner;

                // Only the role whose id changed has its assets released and reloaded; the other
                // role keeps its loaded sprites.
                if (this.chatIdHito != chatIdHito)
                {
                    this.chatIdHito = chatIdHito;

                    if (m_ButtonImageAssetHito != null)
                    {
                        m_ButtonImageAssetHito.Release();
                        m_ButtonImageAssetHito = null;
                    }

                    if (m_ButtonTextAssetHito != null)
                    {
                        m_ButtonTextAssetHito.Release();
                        m_ButtonTextAssetHito = null;
                    }

                    // An id with no master data entry leaves both operators null, so SetIcon later
                    // shows placeholders for that role and keeps it disabled.
                    if (chatDataHito != null)
                    {
                        m_ButtonImageAssetHito = ContentsAssetLoader.LoadChatIcon(GameConstants.Role.Getter, chatDataHito.category);
                        m_ButtonImageAssetHito.completed += completedCallback;
                        m_ButtonTextAssetHito = ContentsAssetLoader.LoadChatText(chatDataHito.category);
                        m_ButtonTextAssetHito.completed += completedCallback;
                        loadCount += 2;
                    }
                }

                if (this.chatIdOni != chatIdOni)
                {
                    this.chatIdOni = chatIdOni;

                    if (m_ButtonImageAssetOni != null)
                    {
                        m_ButtonImageAssetOni.Release();
                        m_ButtonImageAssetOni = null;
                    }

                    if (m_ButtonTextAssetOni != null)
                    {
                        m_ButtonTextAssetOni.Release();
                        m_ButtonTextAssetOni = null;
                    }

                    if (chatDataOni != null)
                    {
                        m_ButtonImageAssetOni = ContentsAssetLoader.LoadChatIcon(GameConstants.Role.Chaser, chatDataOni.category);
                        m_ButtonImageAssetOni.completed += completedCallback;
                        m_ButtonTextAssetOni = ContentsAssetLoader.LoadChatText(chatDataOni.category);
                        m_ButtonTextAssetOni.completed += completedCallback;
                        loadCount += 2;
                    }
                }

                // With no loads started, no completion callback will ever fire, so SetIcon is
                // called directly here.
                if (loadCount == 0)
                {
                    SetIcon(role, isBlankEnable);
                }
            }

            // These steps run on every Init, even when the ids are unchanged. Earlier listeners
            // are dropped, so only call stays registered.
            select_chat = isSakasamaSolo ? sakasama_solo_chat : chat;
            m_OnChatClick = null;
            AddListener(call);
        }

        /// <summary>
        /// 外部要因によりユーザー操作を無効にできるようにする。
        /// （天敵チェイサー状態など）
        /// </summary>
        /// <param name="enable">使用可能かどうか</param>
        public void SetEnable(bool enable)
        {
            // The outer flag is always stored, but button.enabled changes only while the current
            // role has a positive id and both assets. In any other state the call has no visible
            // effect.
            enableOuter = enable;
            if (enableInteractable && enableInner)
            {
                button.enabled = enableOuter && enableInner;
            }
        }

        /// <summary>
        /// Canvas上の土台画像のタッチ判定を切り替える
        /// </summary>
        public void SetActive(bool active)
        {
            // Only the raycast targets of the two base images change; the Button component and its
            // interactability are untouched.
            base_normal.raycastTarget = active;
            base_disabled.raycastTarget = active;
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public void Fin()
        {
            // This also removes OnClick; OnEnable adds it back if the object is enabled again.
            button.onClick.RemoveAllListeners();
            icon.sprite = null;

            if (m_ButtonImageAssetHito != null)
            {
                m_ButtonImageAssetHito.Release();
                m_ButtonImageAssetHito = null;
            }

            if (m_ButtonImageAssetOni != null)
            {
                m_ButtonImageAssetOni.Release();
                m_ButtonImageAssetOni = null;
            }

            if (m_ButtonTextAssetHito != null)
            {
                m_ButtonTextAssetHito.Release();
                m_ButtonTextAssetHito = null;
            }

            if (m_ButtonTextAssetOni != null)
            {
                m_ButtonTextAssetOni.Release();
                m_ButtonTextAssetOni = null;
            }
        }

        /// <summary>
        /// Removing before adding keeps exactly one OnClick registration, however many times the
        /// object is enabled.
        /// </summary>
        void OnEnable()
        {
            button.onClick.RemoveListener(OnClick);
            button.onClick.AddListener(OnClick);
        }

        void OnDestroy()
        {
            // Releases any loaded sprite assets when the object is destroyed.
            Fin();
        }

        /// <summary>ボタンが押されたときに呼ばれる処理を登録するdelegate</summary>
        private Action<int, GameConstants.Role, int> m_OnChatClick;

        /// <summary>Outer EnableかInner Enableのどっちも成り立つなら。-ボタンは使用可能</summary>
        private bool enableOuter;
        /// <summary>InteractableとInner Enableのどっちも成り立つなら-ボタンは使用可能</summary>
        private bool enableInteractable;
        /// <summary>ボタン画像のアセットの有無</summary>
        private bool enableInner;

        private UIChatBalloon select_chat;
    }
}
