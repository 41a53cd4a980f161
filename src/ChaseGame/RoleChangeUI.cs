/*
 * Drives the role-change presentation for one character. Init starts a coroutine that loads the
 * character's human-side and oni-side images, relays the shutter and cut-scene events of both
 * change animators to this object's public events, and, unless -nomovie is given, loads two movie
 * clips into a VideoPlayer that renders to a RenderTexture. PlayInAnimation prepares the clip for
 * the new role, triggers the role animator, points its movie RawImage at the texture, and starts
 * playback after a fixed delay. isMovieFinish turns true when the clip ends or, without a movie,
 * five seconds later. Callers poll IsInAnimationFinish and IsPlaying, then call PlayOutAnimation;
 * OnDestroy unhooks the events and frees the video resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;
using UnityEngine.Video;
using ChaseGame.UserData;

namespace ChaseGame
{
    public class RoleChangeUI : MonoBehaviour
    {
        /// <summary>
        /// The Change animators play the role-change animation and the FinishOvertime animators
        /// play the overtime one. GetAnimator and GetOvertimeAnimator choose Oni for Chaser and
        /// Hito for any other role.
        /// </summary>
        [SerializeField] Animator ChangeOniAnimator;
        [SerializeField] CharacterImage ChangeOniImage;
        [SerializeField] Animator ChangeHitoAnimator;
        [SerializeField] CharacterImage ChangeHitoImage;
        [SerializeField] Animator FinishOvertimeOniAnimator;
        [SerializeField] CharacterImage FinishChangeOniImage;
        [SerializeField] Animator FinishOvertimeHitoAnimator;
        [SerializeField] CharacterImage FinishChangeHitoImage;
        /// <summary>
        /// Taken from the change animators in Initialize; their events are relayed to this object's
        /// events and unhooked in OnDestroy.
        /// </summary>
        RoleChangeAnimEvent RoleChangeEventHito;
        RoleChangeAnimEvent RoleChangeEventOni;

        /// <summary>
        /// Created once in Initialize; a later Init skips the movie setup because this is no longer
        /// null.
        /// </summary>
        UnityEngine.Video.VideoPlayer VideoPlayer;
        RenderTexture VideoTexture;
        /// <summary>
        /// Load operations for the two clips: the Oni clip plays when the new role is not Getter,
        /// the Hito clip when it is Getter. Both are released in OnDestroy.
        /// </summary>
        ContentsAssetLoadOperator<VideoClip> RoleChangeVideoOniAop;
        ContentsAssetLoadOperator<VideoClip> RoleChangeVideoHitoAop;

        /// <summary>
        /// Raised from the animation events of either change animator through the private handlers
        /// at the end of the class.
        /// </summary>
        public event Action OpenShutterEvent;
        public event Action CloseShutterEvent;
        public event Action ShutterClosedEvent;
        public event Action StartCutSceneEvent;

        /// <summary>
        /// True only once both clips and the VideoPlayer are ready; CoPlayInAnimation checks it
        /// before preparing a clip.
        /// </summary>
        private bool videoLoadFinish = false;
        /// <summary>
        /// Set from the -nomovie command-line switch; skips clip loading, texture hookup and
        /// playback.
        /// </summary>
        private bool isNoMovie = false;
        /// <summary>
        /// Reset by PlayInAnimation and set by onMovieFinish or CoServerWaitMovie; callers poll it
        /// to learn when the movie part has ended.
        /// </summary>
        public bool isMovieFinish = false;
        private string LabelSEGetterToChaser;
        private string LabelSEChaserToGetter;


        /// <summary>
        /// Coroutine started by Init; finish is invoked at the end, after the images and, if
        /// enabled, the movies have loaded.
        /// </summary>
        IEnumerator Initialize(int charaID, Action finish)
        {
            // 画像の読み込みが完了するまで待機
            var charaImageCache = CharacterImageChaceAccessor.AddComponet(gameObject).Cache;

            // For each role, the effect parameter becomes the image path only for
            // IMAGE_CHANGE_STAND; any other effect leaves the path empty.
            var changeHito = XrpcDataManager.Instance.CharaCustomize.GetCharaEffect(charaID, GameConstants.Role.Getter);
            SpecialEffect charaHitoEffect = changeHito.Item1;
            string charaHitoParam = changeHito.Item2;
            string charaHitoEffectPath;
            switch (charaHitoEffect)
            {
                case SpecialEffect.IMAGE_CHANGE_STAND:
                    charaHitoEffectPath = charaHitoParam;
                    break;
                default:
                    charaHitoEffectPath = "";
                    break;
            }
            // The Chaser lookup reuses the charaHito variables, overwriting the values from the
            // Getter lookup.
            var changeOni = XrpcDataManager.Instance.CharaCustomize.GetCharaEffect(charaID, GameConstants.Role.Chaser);
            charaHitoEffect = changeOni.Item1;
            charaHitoParam = changeOni.Item2;
            string charaOniEffectPath;
            switch (charaHitoEffect)
            {
                case SpecialEffect.IMAGE_CHANGE_STAND:
                    charaOniEffectPath = charaHitoParam;
                    break;
                default:
                    charaOniEffectPath = "";
                    break;
            }

            // 画像の読み込み
            CallbackReceiver<CharacterImageDataset> callbackOni = new CallbackReceiver<CharacterImageDataset>();
            CallbackReceiver<CharacterImageDataset> callbackHito = new CallbackReceiver<CharacterImageDataset>();
            // Both loads are issued before either is awaited; execution continues once both
            // callbacks have fired.
            charaImageCache.Load(charaID, ContentsAssetLoader.CharaSpriteVariation.HitoNormal, charaHitoEffectPath, callbackHito.Callback);
            charaImageCache.Load(charaID, ContentsAssetLoader.CharaSpriteVariation.OniNormal, charaOniEffectPath, callbackOni.Callback);
            yield return callbackOni;
            yield return callbackHito;
            ChangeOniImage.SetDataset(callbackHito.result, CharacterImage.Mode.All, CharacterImage.FaceType.Tough);
            ChangeHitoImage.SetDataset(callbackOni.result);
            FinishChangeOniImage.SetDataset(callbackHito.result, CharacterImage.Mode.All, CharacterImage.FaceType.Tough);
            FinishChangeHitoImage.SetDataset(callbackOni.result);

            // シャッター開閉のコントロールが終わったらそれを解除する命令
            RoleChangeEventHito = ChangeHitoAnimator.GetComponent<RoleChangeAnimEvent>();
            RoleChangeEventOni = ChangeOniAnimator.GetComponent<RoleChangeAnimEvent>();

            RoleChangeEventHito.CloseShutterEvent += CloseShutter;
            RoleChangeEventHito.OpenShutterEvent += OpenShutter;
            RoleChangeEventHito.ShutterClosedEvent += ShutterClosed;
            RoleChangeEventHito.StartCutSceneEvent += StartCutScene;
            RoleChangeEventOni.CloseShutterEvent += CloseShutter;
            RoleChangeEventOni.OpenShutterEvent += OpenShutter;
            RoleChangeEventOni.ShutterClosedEvent += ShutterClosed;
            RoleChangeEventOni.StartCutSceneEvent += StartCutScene;

            // charaID 7 gives "SFX_BTL_007_CHANGE_H" and "SFX_BTL_007_CHANGE_O". The _H label
            // plays in CoPlayInAnimation when the new role is Chaser, and the _O label when it is
            // Getter.
            LabelSEGetterToChaser = "SFX_BTL_" + charaID.ToString("000") + "_CHANGE_H";
            LabelSEChaserToGetter = "SFX_BTL_" + charaID.ToString("000") + "_CHANGE_O";

            this.isNoMovie = CommandLineArgument.IsExists("-nomovie", true);
            // ムービーの準備
            if (this.isNoMovie == false && VideoPlayer == null)
            {
                // Both clips are requested before either is awaited, and each file name embeds the
                // zero-padded ID, for example rolemovie_hito_oni_007.mp4.
                RoleChangeVideoOniAop  = ContentsAssetLoader.LoadUIAssetExclusion<VideoClip>("RoleChangeMovie", $"rolemovie_hito_oni_{charaID.ToString("000")}.mp4");
                RoleChangeVideoHitoAop = ContentsAssetLoader.LoadUIAssetExclusion<VideoClip>("RoleChangeMovie", $"rolemovie_oni_hito_{charaID.ToString("000")}.mp4");
                yield return RoleChangeVideoOniAop;
                yield return RoleChangeVideoHitoAop;

                VideoPlayer = this.gameObject.AddComponent<UnityEngine.Video.VideoPlayer>();

                // 2048×840 target with a 24-bit depth buffer; CoPlayInAnimation assigns it to the
                // RawImage under the role animator.
                VideoTexture = new RenderTexture(2048, 840, 24);
                VideoPlayer.targetTexture = VideoTexture;
                // With looping off, loopPointReached fires at the end of each playback and sets
                // isMovieFinish.
                VideoPlayer.isLooping = false;
                VideoPlayer.playOnAwake = false;
                VideoPlayer.skipOnDrop = true;
                VideoPlayer.loopPointReached += onMovieFinish;

                videoLoadFinish = true;

                Debug.Log($"{this.GetType()} charaID {charaID.ToString("000")} video hito {RoleChangeVideoHitoAop} video oni {RoleChangeVideoOniAop}");
            }

            // Reached whether or not the movie branch ran, so the caller is notified in both
            // modes.
            CallbackUtil.InvokeSafety(finish);
        }

        /// <summary>
        /// Unsubscribes from the animation events so their publishers stop calling into this
        /// object, and clears this object's own subscribers.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("OnDestroy RoleChangeUI");
            if (RoleChangeEventHito != null)
            {
                RoleChangeEventHito.CloseShutterEvent -= CloseShutter;
                RoleChangeEventHito.OpenShutterEvent -= OpenShutter;
                RoleChangeEventHito.ShutterClosedEvent -= ShutterClosed;
                RoleChangeEventHito.StartCutSceneEvent -= StartCutScene;
                RoleChangeEventHito = null;
            }
            if (RoleChangeEventOni != null)
            {
                RoleChangeEventOni.CloseShutterEvent -= CloseShutter;
                RoleChangeEventOni.OpenShutterEvent -= OpenShutter;
                RoleChangeEventOni.ShutterClosedEvent -= ShutterClosed;
                RoleChangeEventOni.StartCutSceneEvent -= StartCutScene;
                RoleChangeEventOni = null;
            }
            if (this.OpenShutterEvent != null)
            {
                this.OpenShutterEvent = null;
            }
            if (this.CloseShutterEvent != null)
            {
                this.CloseShutterEvent = null;
            }
            if (this.ShutterClosedEvent != null)
            {
                this.ShutterClosedEvent = null;
            }
            if (this.StartCutSceneEvent != null)
            {
                this.StartCutSceneEvent = null;
            }
            // Only the texture created in Initialize is destroyed explicitly; the added
            // VideoPlayer component goes with its GameObject.
            if (VideoPlayer != null)
            {
                if (VideoPlayer.isPlaying)
                {
                    VideoPlayer.Stop();
                }
                VideoPlayer.loopPointReached -= onMovieFinish;
                VideoPlayer.targetTexture = null;
                UnityEngine.Object.Destroy(VideoTexture);
                VideoTexture = null;
            }
            // Releasing the load operations frees the clips loaded in Initialize.
            if(RoleChangeVideoOniAop != null)
            {
                RoleChangeVideoOniAop.Release(); RoleChangeVideoOniAop = null;
            }
            if (RoleChangeVideoHitoAop != null)
            {
                RoleChangeVideoHitoAop.Release(); RoleChangeVideoHitoAop = null;
            }
        }

        public void Init(int charaID)
        {
            // Forwards with a null finish callback.
            Init(charaID, null);
        }

        public void Init(int charaID, Action finish = null)
        {
            StartCoroutine(Initialize(charaID, finish));
        }

        /// <summary>
        /// 時間が経過してからオーバータイム用のアニメーションを再生させる
        /// </summary>
        /// <param name="newRole">変更後の自身の役割</param>
        public void PlayInAnimationOverTime(GameConstants.Role newRole)
        {
            StartCoroutine(CoPlayInAnimationOverTime(newRole));
        }

        /// <summary>
        /// After 1.5 seconds, plays the overtime animation of the role opposite to newRole. For
        /// example, newRole Chaser triggers the Hito overtime animator and SFX_BTL_ROLL1_H;
        /// unlisted roles fall back to Getter.
        /// </summary>
        IEnumerator CoPlayInAnimationOverTime(GameConstants.Role newRole)
        {
            yield return new WaitForSeconds(1.5f);
            GameConstants.Role role;
            switch (newRole)
            {
                case GameConstants.Role.Chaser: role = GameConstants.Role.Getter; break;
                case GameConstants.Role.Getter: role = GameConstants.Role.Chaser; break;
                default: role = GameConstants.Role.Getter; break;
            }
            GetOvertimeAnimator(role).SetTrigger("in");
            if (role == GameConstants.Role.Getter)
            {
                UJKAudio.PlaySfx("SFX_BTL_ROLL1_H");
            }
            else if (role == GameConstants.Role.Chaser)
            {
                UJKAudio.PlaySfx("SFX_BTL_ROLL1_O");
            }
        }


        /// <summary>
        /// 役割交代開始後のアニメーション
        /// </summary>
        /// <param name="newRole">変更後の自分の役割</param>
        public void PlayInAnimation(GameConstants.Role newRole)
        {
            // Reset before the coroutine starts, so a flag left true by an earlier change is not
            // read as finished.
            this.isMovieFinish = false;
            StartCoroutine(CoPlayInAnimation(newRole));
            if (newRole == GameConstants.Role.Getter)
            {
                UJKAudio.PlaySfx("SFX_BTL_ROLL1_H");
            }
            else if (newRole == GameConstants.Role.Chaser)
            {
                UJKAudio.PlaySfx("SFX_BTL_ROLL1_O");
            }
        }

        IEnumerator CoPlayInAnimation(GameConstants.Role newRole)
        {
            // タイトルコールのムービー再生の時
            if (videoLoadFinish == true)
            {
                // Prepares the clip and waits until it is ready before triggering the animation,
                // so the later Play can start at once.
                if (newRole == GameConstants.Role.Getter)
                {
                    VideoPlayer.clip = RoleChangeVideoHitoAop.resource;
                }
                else
                {
                    VideoPlayer.clip = RoleChangeVideoOniAop.resource;
                }
                VideoPlayer.Prepare();
                yield return new WaitWhile(() =>
                {
                    return VideoPlayer.isPrepared == false;
                });
            }
            else
            {
                // Without a loaded movie, only an error is logged; the animation still runs and
                // the five-second timer sets isMovieFinish.
                Debug.LogError($"{this.GetType()} movie not loaded");
            }
            Debug.Log($"{this.GetType()} Video Prepared");

            GetAnimator(newRole).SetTrigger("in");

            // プレイヤーから見えなくなるフレームまで待機
            float timestamp = Time.time;
            UnityEngine.UI.RawImage rawImage;
            // The RawImage is found by child path under the role animator; with -nomovie no
            // texture is assigned.
            if ((this.isNoMovie == false) && ((rawImage = GetAnimator(newRole).transform.Find("movie/movie_base/movie_data").GetComponent<UnityEngine.UI.RawImage>()) != null))
            {
                rawImage.texture = VideoTexture;
            }
            // Waits 2 + 38/60 ≈ 2.63 seconds of game time after the "in" trigger before starting
            // the movie.
            while ( ((Time.time - timestamp) < (2f + (38f / 60f))) )
            {
                yield return null;
            }

            // とりあえずここでムービーを再生するようにする。
            this.isMovieFinish = false;
            if(this.isNoMovie == false && videoLoadFinish == true)
            {
                VideoPlayer.Play();
            }
            else
            { 
                // Used when the movie is disabled or not loaded.
                StartCoroutine(CoServerWaitMovie());
            }


            if (newRole == GameConstants.Role.Getter)
            {
                UJKAudio.PlaySfx(LabelSEChaserToGetter);
            }
            else if (newRole == GameConstants.Role.Chaser)
            {
                UJKAudio.PlaySfx(LabelSEGetterToChaser);
            }
        }

        /// <summary>
        /// Hooked to loopPointReached, which fires when the clip reaches its end.
        /// </summary>
        private void onMovieFinish(VideoPlayer source)
        {
            this.isMovieFinish = true;
        }

        /// <summary>
        /// Marks the movie part finished after 5 seconds when no movie plays.
        /// </summary>
        private IEnumerator CoServerWaitMovie()
        {
            yield return new WaitForSeconds(5f);
            this.isMovieFinish = true;
        }

        /// <summary>
        /// 役割交代終了後のアニメーション
        /// </summary>
        /// <param name="newRole">変更後の自分の役割</param>
        public void PlayOutAnimation(GameConstants.Role newRole)
        {
            GetAnimator(newRole).SetTrigger("out");
        }

        /// <summary>
        /// 再生中かを取得
        /// </summary>
        /// <param name="newRole">変更後の自身の役割</param>
        /// <returns>再生中かどうか</returns>
        public bool IsPlaying(GameConstants.Role newRole)
        {
            // True whenever layer 0 of the role animator is in any state other than change_idle.
            return !GetAnimator(newRole).GetCurrentAnimatorStateInfo(0).IsName("change_idle");
        }

        /// <summary>
        /// 役割交代開始前に行う処理
        /// </summary>
        /// <param name="newRole">変更後の自分の役割</param>
        public void OnRoleChangeStartReady(GameConstants.Role newRole)
        {

        }

        /// <summary>
        /// 役割交代開始時に行う処理
        /// </summary>
        /// <param name="newRole">変更後の自分の役割</param>
        public void OnRoleChangeStartGo(GameConstants.Role newRole)
        {

        }

        /// <summary>
        /// 役割交代開始後のアニメーションが終わったか
        /// </summary>
        /// <returns>役割交代開始後のアニメーションが終わったかどうか</returns>
        public bool IsInAnimationFinish(GameConstants.Role role)
        {
            // Returns false during a transition, and true only once change_in has played past its
            // full length (normalizedTime above 1).
            Animator animator = GetAnimator(role);
            if (animator.IsInTransition(0))
            {
                return false;
            }
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            if (info.IsName("change_in") && info.normalizedTime > 1.0f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chaser picks the Oni animator; every other role picks Hito.
        /// </summary>
        private Animator GetAnimator(GameConstants.Role role)
        {
            if (role == GameConstants.Role.Chaser)
            {
                return ChangeOniAnimator;
            }
            else
            {
                return ChangeHitoAnimator;
            }
        }

        private Animator GetOvertimeAnimator(GameConstants.Role role)
        {
            if (role == GameConstants.Role.Chaser)
            {
                return FinishOvertimeOniAnimator;
            }
            else
            {
                return FinishOvertimeHitoAnimator;
            }
        }

        /// <summary>
        /// Each handler relays the matching RoleChangeAnimEvent event to this object's public event
        /// of the same name.
        /// </summary>
        private void CloseShutter()
        {
            CallbackUtil.InvokeSafety(CloseShutterEvent);
        }
        private void ShutterClosed()
        {
            CallbackUtil.InvokeSafety(ShutterClosedEvent);
        }
        private void OpenShutter()
        {
            CallbackUtil.InvokeSafety(OpenShutterEvent);
        }
        private void StartCutScene()
        {
            CallbackUtil.InvokeSafety(StartCutSceneEvent);
        }
    }
}
