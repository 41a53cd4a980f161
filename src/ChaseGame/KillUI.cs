/*
 * Shows the down and gekiha cut-ins with a character portrait, and keeps the remaining count that
 * gates them. Public calls only write a request into one of two single-slot tuples, so a newer
 * request overwrites one not yet taken. Two endless coroutines started in OnEnable poll these
 * slots each frame. Each takes its request, clears it, loads the portrait through the cache added
 * by Init and plays the in trigger. It then plays out once a new request arrives or about 1.67
 * seconds pass. The count update after each cut-in is delayed by a separate coroutine.
 */
using ChaseGame.System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;
namespace ChaseGame
{
    public class KillUI : MonoBehaviour
    {
        [SerializeField] private Animator gekihaAnimation;
        [SerializeField] private CharacterImage gekihaImage;
        [SerializeField] private Animator downAnimator;
        [SerializeField] private CharacterImage downImage;
        /// <summary>
        /// Assigned only by Init for playerInfoID 0. The coroutines read its cache, so that Init
        /// must run before any request is processed.
        /// </summary>
        private CharacterImageChaceAccessor charaImgCahce;

        private int myCharaId = -1;
        private int myPlayerId = -1;
        /// <summary>
        /// Changed only through UpdateChangeInfo. While it is zero, PlayGekihaOwn and
        /// PlayGekihaOther drop their requests; DownAnimation still records its request.
        /// </summary>
        private int aliveCount = 0;

        /// <summary>
        /// Pending requests; a charaId or playerId below zero means the slot is empty. In
        /// killRequest the fields carry the killer's ids.
        /// </summary>
        private (int downCharaId, int downRemain, int downPlayerId) downRequest = (-1, 0, -1);
        private (int downCharaId, int downRemain, int downPlayerId) killRequest = (-1, 0, -1);

        /// <summary>
        /// Handle of the delayed count update; it is non-null while one is pending, which
        /// ChangeInfoDown checks.
        /// </summary>
        private Coroutine m_CoChangeInfoDown;
        private GameConstants.Role m_Role;

        /// <summary>
        /// Portrait effect parameters keyed by player and role, filled by SetChangeCharaImage and
        /// read when a cut-in loads its portrait.
        /// </summary>
        private Dictionary<(int playerId, GameConstants.Role role), string> CharaImageEffect =
            new Dictionary<(int, GameConstants.Role), string>();

        private void OnEnable()
        {
            StartCoroutine(CoDownAnim());
            StartCoroutine(CoKillAnim());
        }

        public void Init(int playerInfoID, int playerID, int charaID, string name, ShogoParam shogo,
            GameConstants.Role role, int downRemain)
        {
            // Only the entry with playerInfoID 0 is taken as the local player; other calls change
            // nothing.
            if (playerInfoID == 0)
            {
                myCharaId = charaID;
                myPlayerId = playerID;
                charaImgCahce = CharacterImageChaceAccessor.AddComponet(gameObject);
            }
        }

        public void UiEnter()
        {
        }

        public void SetChangeCharaImage(int playerID, GameConstants.Role role, SpecialEffect effect, string effectParam)
        {
            if (effect == SpecialEffect.IMAGE_CHANGE_STAND)
            {
                // Dictionary.Add throws if the same player and role are registered twice. Effects
                // other than IMAGE_CHANGE_STAND are ignored.
                CharaImageEffect.Add((playerID, role), effectParam);
            }
        }

        public void DownAnimation(int downRemain)
        {
            // Built from the stored local ids. Until Init has stored them for playerInfoID 0, they
            // stay at -1 and the coroutine never takes the request.
            downRequest = (myCharaId, downRemain, myPlayerId);
        }

        public void PlayGekihaOwn(int charaID, string name, int downRemain)
        {
            if (aliveCount == 0)
                return;
            // The request is built from the stored local ids, not from the arguments.
            killRequest = (myCharaId, downRemain, myPlayerId);
        }

        public void PlayGekihaOther(bool isMyTeamDown, int downPlayerId, int downCharaID, string downPlayerName,
            int killPlayerId, int killCharaID, string killPlayerName, int downRemain)
        {
            if (aliveCount == 0)
                return;
            // A downed teammate goes to the down slot with the downed player's ids; otherwise the
            // kill slot gets the killer's ids.
            if (isMyTeamDown)
                downRequest = (downCharaID, downRemain, downPlayerId);
            else
                killRequest = ((killCharaID, downRemain, killPlayerId));
        }

        private void ChangeInfoDown(int downRemain)
        {
            Debug.Log("ChangeInfoDown");
            // If a delayed update is still pending, it is cancelled and downRemain + 1 is applied
            // at once. Example: with one pending and downRemain 2, aliveCount becomes 3 now and 2
            // after the new delay.
            if (m_CoChangeInfoDown != null)
            {
                ChangeInfoDownImmediate(downRemain + 1);
            }

            if (m_CoChangeInfoDown == null)
            {
                m_CoChangeInfoDown = StartCoroutine(CoChangeInfoDown(downRemain));
            }
        }

        private void ChangeInfoDownImmediate(int downRemain)
        {
            if (m_CoChangeInfoDown != null)
            {
                StopCoroutine(m_CoChangeInfoDown);
                m_CoChangeInfoDown = null;
            }

            var isGetter = m_Role == GameConstants.Role.Getter;
            UpdateChangeInfo(isGetter, downRemain);
        }

        /// <summary>
        /// The count changes after 2 s, or 2.33 s when downRemain is not zero. The handle stays set
        /// for 4.5 s or 5.5 s in total, and calls during that time take the immediate path.
        /// </summary>
        private IEnumerator CoChangeInfoDown(int downRemain)
        {
            yield return new WaitForSeconds(2.0f);
            if (downRemain != 0)
            {
                yield return new WaitForSeconds(0.33333334f);
            }

            var isGetter = m_Role == GameConstants.Role.Getter;
            UpdateChangeInfo(isGetter, downRemain);
            yield return new WaitForSeconds(2.5f);
            if (downRemain != 0)
            {
                yield return new WaitForSeconds(0.6666667f);
            }

            m_CoChangeInfoDown = null;
        }

        public void UpdateChangeInfo(bool isGetter, int aliveCount)
        {
            // Only the count is stored; it is the value PlayGekihaOwn and PlayGekihaOther test
            // against zero.
            this.aliveCount = aliveCount;
        }

        public void RoleChange(GameConstants.Role newRole, int downRemain)
        {
            // The role is kept for the isGetter value of later count updates.
            m_Role = newRole;

            bool isGetter = newRole == GameConstants.Role.Getter;
            UpdateChangeInfo(isGetter, downRemain);
        }


        private IEnumerator CoDownAnim()
        {
            while (true)
            {
                if (downRequest.downCharaId >= 0 && downRequest.downPlayerId >= 0)
                {
                    // Down cut-ins look up the effect under the Getter role and use the HitoNormal
                    // portrait; a missing entry passes an empty effect.
                    var effect = CharaImageEffect.ContainsKey((downRequest.downPlayerId, GameConstants.Role.Getter))
                        ? CharaImageEffect[(downRequest.downPlayerId, GameConstants.Role.Getter)]
                        : "";
                    var callback = new CallbackReceiver<CharacterImageDataset>();
                    charaImgCahce.Cache.Load(downRequest.downCharaId, ContentsAssetLoader.CharaSpriteVariation.HitoNormal,
                        effect, callback.Callback);
                    // The slot is cleared before waiting on the load, so a request written during
                    // the load is kept as the next one.
                    var downRemain = downRequest.downRemain;
                    downRequest.downCharaId = -1;
                    // Yields on the receiver before its result is put into the portrait.
                    yield return callback;
                    downImage.SetDataset(callback.result);
                    downImage.faceType = CharacterImage.FaceType.Tough;
                    downAnimator.SetTrigger("in");
                    ChangeInfoDown(downRemain);
                    // 救助待ちで絶対を超えないか監視
                    var timestamp = Time.time;
                    yield return new WaitForSeconds(0.1f);
                    yield return new WaitWhile(()=>
                    {
                        // 2.5 × 0.6666666 is about 1.67 s; once that passes, the wait ends without
                        // a further count change.
                        if (Time.time - timestamp > 2.5f*0.6666666f) 
                            return false;
                        // 救助してimageのIDが下ればそのままチェンジする
                        if (downRequest.downCharaId >= 0)
                        {
                            // A newer request cuts this cut-in short and applies this cut-in's
                            // count at once, cancelling its delayed update.
                            ChangeInfoDownImmediate(downRemain);
                            return false;
                        }
                        return true;
                    });
                    // ダウンが救助された
                    downAnimator.SetTrigger("out");
                    // The short wait lets the out trigger leave down_idle before the loop waits
                    // for the Animator to return there. Only then is the next request taken.
                    yield return new WaitForSeconds(0.1f);
                    yield return new WaitWhile(() => !downAnimator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.down_idle"));
                }
                yield return null;
            }
        }

        private IEnumerator CoKillAnim()
        {
            while (true)
            {
                if (killRequest.downCharaId >= 0 && killRequest.downPlayerId >= 0)
                {
                    // Kill cut-ins look up the effect under the Chaser role and use the OniNormal
                    // portrait with the Simle face; otherwise this loop follows the same steps as
                    // CoDownAnim.
                    var effect = CharaImageEffect.ContainsKey((killRequest.downPlayerId, GameConstants.Role.Chaser))
                        ? CharaImageEffect[(killRequest.downPlayerId, GameConstants.Role.Chaser)]
                        : "";
                    var callback = new CallbackReceiver<CharacterImageDataset>();
                    charaImgCahce.Cache.Load(killRequest.downCharaId, ContentsAssetLoader.CharaSpriteVariation.OniNormal,
                        effect, callback.Callback);
                    var downRemain = killRequest.downRemain;
                    killRequest.downCharaId = -1;
                    yield return callback;
                    gekihaImage.SetDataset(callback.result);
                    gekihaImage.faceType = CharacterImage.FaceType.Simle;
                    gekihaAnimation.SetTrigger("in");
                    ChangeInfoDown(downRemain);
                    // 救助待ちで絶対を超えないか監視
                    var timestamp = Time.time;
                    yield return new WaitForSeconds(0.1f);
                    yield return new WaitWhile(() =>
                    {
                        if (Time.time - timestamp > 2.5f * 0.6666666f)
                            return false;
                        // 救助してimageのIDが下ればそのままチェンジする
                        if (killRequest.downCharaId >= 0)
                        {
                            ChangeInfoDownImmediate(downRemain);
                            return false;
                        }

                        return true;
                    });
                    // ダウンが救助された
                    gekihaAnimation.SetTrigger("out");
                    yield return new WaitForSeconds(0.1f);
                    // The next kill request is taken only after this Animator is back in
                    // down_idle.
                    yield return new WaitWhile(() => !gekihaAnimation.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.down_idle"));
                }
                yield return null;
            }
        }
    }
}
