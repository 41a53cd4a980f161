/*
 * Plays emote animations by id on a character's body and face animators. The public PlayEmote
 * cancels any play in progress and starts a coroutine. The coroutine either reuses the clips of
 * the last loaded emote or loads new body and face clips through ContentsAssetLoader and waits for
 * both. The clips go into one of two alternating override slots on each
 * AnimatorOverrideController, and the body animator's matching trigger is fired. Load requests for
 * the last played emote are kept as the current pair until destroy or until another emote replaces
 * them, and Transfer hands that state from one instance to another.
 */
using ChaseGame;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


public class PlayerCharaEmote : MonoBehaviour
{
    /// <summary>
    /// Clip names replaced in the override controllers; emotes alternate between slot 1 and slot 2.
    /// </summary>
    const string EMOTE_ANIME_NAME_BODY1 = "anim_base_emote1";
    const string EMOTE_ANIME_NAME_BODY2 = "anim_base_emote2";
    const string EMOTE_ANIME_NAME_FACE1 = "anim_base_face_emote1";
    const string EMOTE_ANIME_NAME_FACE2 = "anim_base_face_emote2";

    /// <summary>
    /// Triggers paired with the two slots, plus an integer parameter that selects loop (1) or
    /// one-shot (0) play.
    /// </summary>
    static readonly int EMOTE_TRIGGER_NAME1 = Animator.StringToHash("Emote1");
    static readonly int EMOTE_TRIGGER_NAME2 = Animator.StringToHash("Emote2");
    static readonly int EMOTE_TRIGGER_TYPE_NAME = Animator.StringToHash("EmoteType");

    Animator m_AnimatorBody;
    Animator m_AnimatorFace;
    /// <summary>
    /// Null when the animator's runtime controller is not an override controller; clips are then
    /// not written for that animator.
    /// </summary>
    AnimatorOverrideController m_OacBody = null;
    AnimatorOverrideController m_OacFace = null;

    /// <summary>
    /// Load requests whose clips belong to m_LoadedEmoteId; they are kept for reuse and disposed
    /// only when replaced, transferred or destroyed.
    /// </summary>
    SimpleLoadRequest<AnimationClip> m_BodyEmoteAnimeLoaderCurrent;
    SimpleLoadRequest<AnimationClip> m_FaceEmoteAnimeLoaderCurrent;
    /// <summary>
    /// Requests started by the running coroutine; they become current once the emote has played, or
    /// are disposed if the play is cancelled.
    /// </summary>
    SimpleLoadRequest<AnimationClip> m_BodyEmoteAnimeLoaderLoading;
    SimpleLoadRequest<AnimationClip> m_FaceEmoteAnimeLoaderLoading;

    /// <summary>
    /// Id whose clips the current requests hold; it starts at 0, and Transfer resets it to 0 on the
    /// old instance.
    /// </summary>
    int m_LoadedEmoteId;

    public Animator AnimatorBody
    {
        // Empties both emote slots of the old override controller before switching, so its clips
        // are not left on an animator this component no longer drives.
        set
        {
            if(m_OacBody != null)
            {
                m_OacBody[EMOTE_ANIME_NAME_BODY1] = null;
                m_OacBody[EMOTE_ANIME_NAME_BODY2] = null;
                m_OacBody = null;
            }
            m_AnimatorBody = value;
            if(m_AnimatorBody != null)
            {
                m_OacBody = m_AnimatorBody.runtimeAnimatorController as AnimatorOverrideController;
            }
        }
    }
    public Animator AnimatorFace
    {
        set
        {
            if (m_OacFace != null)
            {
                m_OacFace[EMOTE_ANIME_NAME_FACE1] = null;
                m_OacFace[EMOTE_ANIME_NAME_FACE2] = null;
                m_OacFace = null;
            }
            m_AnimatorFace = value;
            if (m_AnimatorFace != null)
            {
                m_OacFace = m_AnimatorFace.runtimeAnimatorController as AnimatorOverrideController;
            }
        }
    }

    /// <summary>
    /// The body animator comes from the child with PlayerCharaAnimEvent and the face animator from
    /// the child with CharacterFaceAnim; either stays null if no such child is found.
    /// </summary>
    private void Awake()
    {
        ChaseGame.PlayerCharaAnimEvent animEvent = gameObject.GetComponentInChildren<PlayerCharaAnimEvent>();
        if (animEvent != null)
        {
            Animator anim = animEvent.GetComponent<Animator>();
            this.AnimatorBody = anim;
        }
        CharacterFaceAnim faceAnim = gameObject.GetComponentInChildren<CharacterFaceAnim>();
        if (faceAnim != null)
        {
            Animator anim = faceAnim.GetComponent<Animator>();
            this.AnimatorFace = anim;
        }
    }

    /// <summary>
    /// Cancels only the running play and its in-progress loads; the current requests stay, so the
    /// same emote can play again after re-enabling without loading.
    /// </summary>
    void OnDisable()
    {
        if (coPlayEmote != null)
        {
            Logger?.Log("PlayEmote stop coroutine");
            StopCoroutine(coPlayEmote);
            coPlayEmote = null;
        }
        if (m_BodyEmoteAnimeLoaderLoading != null)
        {
            m_BodyEmoteAnimeLoaderLoading.Dispose();
            m_BodyEmoteAnimeLoaderLoading = null;
        }
        if (m_FaceEmoteAnimeLoaderLoading != null)
        {
            m_FaceEmoteAnimeLoaderLoading.Dispose();
            m_FaceEmoteAnimeLoaderLoading = null;
        }
    }

    /// <summary>
    /// Releases everything: clears the emote slots, then disposes the current and loading requests.
    /// </summary>
    void OnDestroy()
    {
        if (m_OacBody != null)
        {
            m_OacBody[EMOTE_ANIME_NAME_BODY1] = null;
            m_OacBody[EMOTE_ANIME_NAME_BODY2] = null;
            m_OacBody = null;
        }
        m_AnimatorFace = null;

        if (m_OacFace != null)
        {
            m_OacFace[EMOTE_ANIME_NAME_FACE1] = null;
            m_OacFace[EMOTE_ANIME_NAME_FACE2] = null;
            m_OacFace = null;
        }
        m_AnimatorFace = null;

        if (m_BodyEmoteAnimeLoaderCurrent != null)
        {
            m_BodyEmoteAnimeLoaderCurrent.Dispose();
            m_BodyEmoteAnimeLoaderCurrent = null;
        }
        if (m_FaceEmoteAnimeLoaderCurrent != null)
        {
            m_FaceEmoteAnimeLoaderCurrent.Dispose();
            m_FaceEmoteAnimeLoaderCurrent = null;
        }
        if (m_BodyEmoteAnimeLoaderLoading != null)
        {
            m_BodyEmoteAnimeLoaderLoading.Dispose();
            m_BodyEmoteAnimeLoaderLoading = null;
        }
        if (m_FaceEmoteAnimeLoaderLoading != null)
        {
            m_FaceEmoteAnimeLoaderLoading.Dispose();
            m_FaceEmoteAnimeLoaderLoading = null;
        }
    }

    /// <summary>
    /// Counts plays, and its lowest bit picks the slot. Example: from 0, the first play makes it 1
    /// (odd, slot 2) and the next makes it 2 (even, slot 1).
    /// </summary>
    int m_Idx;

    /// <summary>
    /// Optional; every log call is skipped when it is null.
    /// </summary>
    public UnityEngine.Logger Logger;

    /// <summary>
    /// Writing to the slot not used by the previous play leaves that play's clip in place while the
    /// new state is set up.
    /// </summary>
    private void PlayEmote(AnimationClip clipBody, AnimationClip clipFace, bool loop)
    {
        m_Idx++;
        bool b = (m_Idx & 0x01) == 0;
        Logger?.Log($"PlayEmote idx:{b}");

        string animeNameBody;
        string animeNameFace;
        int pname;
        if (b)
        {
            animeNameBody = EMOTE_ANIME_NAME_BODY1;
            animeNameFace = EMOTE_ANIME_NAME_FACE1;
            pname = EMOTE_TRIGGER_NAME1;
        }
        else
        {
            animeNameBody = EMOTE_ANIME_NAME_BODY2;
            animeNameFace = EMOTE_ANIME_NAME_FACE2;
            pname = EMOTE_TRIGGER_NAME2;
        }

        if (m_OacBody != null)
        {
            m_OacBody[animeNameBody] = clipBody;
        }
        if (m_OacFace != null)
        {
            m_OacFace[animeNameFace] = clipFace;
        }
        if (m_AnimatorBody != null)
        {
            // Clears every trigger first, so a trigger left pending from earlier cannot fire
            // alongside the new one.
            foreach (var param in m_AnimatorBody.parameters)
            {
                if(param.type != AnimatorControllerParameterType.Trigger)
                {
                    continue;
                }
                m_AnimatorBody.ResetTrigger(param.nameHash);
            }
            m_AnimatorBody.SetInteger(EMOTE_TRIGGER_TYPE_NAME, loop ? 1 : 0);
            m_AnimatorBody.SetTrigger(pname);
            // The zero-length update makes the animator evaluate the new parameters now rather
            // than on its next regular update.
            m_AnimatorBody.Update(0);
        }
    }

    /// <summary>
    /// The callback runs once the emote has started playing, not when it ends; it is dropped if
    /// another PlayEmote call or a disable cancels this one.
    /// </summary>
    public void PlayEmote(int idEmote, System.Action playCallback = null)
    {
        if (coPlayEmote != null)
        {
            Logger?.Log("PlayEmote stop coroutine");
            StopCoroutine(coPlayEmote);
            coPlayEmote = null;
        }
        if(m_BodyEmoteAnimeLoaderLoading != null)
        {
            m_BodyEmoteAnimeLoaderLoading.Dispose();
            m_BodyEmoteAnimeLoaderLoading = null;
        }
        if (m_FaceEmoteAnimeLoaderLoading != null)
        {
            m_FaceEmoteAnimeLoaderLoading.Dispose();
            m_FaceEmoteAnimeLoaderLoading = null;
        }

        coPlayEmote = StartCoroutine(CoPlayEmote(idEmote, playCallback));
    }
    private Coroutine coPlayEmote;

    private IEnumerator CoPlayEmote(int idEmote, System.Action playCallback = null)
    {
        AnimationClip acb = null;
        AnimationClip acf = null;

        // Reuse path: the id matches the last loaded emote and a body clip is loaded; the face
        // clip is taken if a face request exists and is otherwise left null.
        if (m_LoadedEmoteId == idEmote && m_BodyEmoteAnimeLoaderCurrent != null && m_BodyEmoteAnimeLoaderCurrent.Result != null)
        {
            acb = m_BodyEmoteAnimeLoaderCurrent.Result;
            if(m_FaceEmoteAnimeLoaderCurrent != null)
            {
                acf = m_FaceEmoteAnimeLoaderCurrent.Result;
            }
        }
        else
        {
            // Counts finished loads; the coroutine waits until both body and face have reported.
            int cntFinish = 0;
            m_BodyEmoteAnimeLoaderLoading = ContentsAssetLoader.LoadCharaBodyEmoteAnimation(idEmote, (_address, _clip) =>
            {
                acb = _clip;
                cntFinish++;
                return;
            });

            m_FaceEmoteAnimeLoaderLoading = ContentsAssetLoader.LoadCharaFaceEmoteAnimation(idEmote, (_address, _clip) =>
            {
                acf = _clip;
                cntFinish++;
                return;
            });

            // A null face request means no face clip exists for this id; it is counted as finished
            // so the wait below can end with a null face clip.
            if (m_FaceEmoteAnimeLoaderLoading == null)
            {
                Debug.LogError(string.Format("emote face animation clip not found. id:{0}", idEmote));
                cntFinish++;
            }

            yield return new WaitWhile(() => cntFinish != 2);
            Logger?.Log("PlayEmote load finish");
        }

        // An id missing from the master data plays as one-shot.
        EmoteParam emoteParam = MasterDataManager.GetInstance().Emote.param.Find(_item => _item.id == idEmote);
        bool isLoop = (emoteParam != null) ? (emoteParam.playType == EmotePlayType.Loop) : false;
        PlayEmote(acb, acf, isLoop);

        CallbackUtil.InvokeSafety(playCallback);

        // After a fresh load, the previous current requests are disposed only once the new clips
        // are in the slots, and the loading requests then become current.
        if (m_LoadedEmoteId != idEmote)
        {
            if (m_BodyEmoteAnimeLoaderCurrent != null)
            {
                m_BodyEmoteAnimeLoaderCurrent.Dispose();
            }
            if (m_FaceEmoteAnimeLoaderCurrent != null)
            {
                m_FaceEmoteAnimeLoaderCurrent.Dispose();
            }
            m_BodyEmoteAnimeLoaderCurrent = m_BodyEmoteAnimeLoaderLoading;
            m_FaceEmoteAnimeLoaderCurrent = m_FaceEmoteAnimeLoaderLoading;
            m_BodyEmoteAnimeLoaderLoading = null;
            m_FaceEmoteAnimeLoaderLoading = null;

            m_LoadedEmoteId = idEmote;
        }

        coPlayEmote = null;
        Logger?.Log("PlayEmote coroutine end");
    }

    /// <summary>
    /// Moves the loaded emote from pceOld to pceNew. pceNew's own requests are disposed, then the
    /// id, slot counter, slot clips and current requests are taken from pceOld. Both instances need
    /// body and face override controllers, because the indexers are used without null checks, and
    /// pceOld's in-progress requests are not moved.
    /// </summary>
    public static void Transfer(PlayerCharaEmote pceNew, PlayerCharaEmote pceOld)
    {
        if (pceNew.m_BodyEmoteAnimeLoaderCurrent != null)
        {
            pceNew.m_BodyEmoteAnimeLoaderCurrent.Dispose();
            pceNew.m_BodyEmoteAnimeLoaderCurrent = null;
        }
        if (pceNew.m_FaceEmoteAnimeLoaderCurrent != null)
        {
            pceNew.m_FaceEmoteAnimeLoaderCurrent.Dispose();
            pceNew.m_FaceEmoteAnimeLoaderCurrent = null;
        }
        if (pceNew.m_BodyEmoteAnimeLoaderLoading != null)
        {
            pceNew.m_BodyEmoteAnimeLoaderLoading.Dispose();
            pceNew.m_BodyEmoteAnimeLoaderLoading = null;
        }
        if (pceNew.m_FaceEmoteAnimeLoaderLoading != null)
        {
            pceNew.m_FaceEmoteAnimeLoaderLoading.Dispose();
            pceNew.m_FaceEmoteAnimeLoaderLoading = null;
        }

        pceNew.m_LoadedEmoteId = pceOld.m_LoadedEmoteId;
        // Copying the counter keeps the alternation going, so pceNew's next emote uses the slot
        // that was not written last.
        pceNew.m_Idx = pceOld.m_Idx;
        pceNew.m_OacBody[EMOTE_ANIME_NAME_BODY1] = pceOld.m_OacBody[EMOTE_ANIME_NAME_BODY1];
        pceNew.m_OacBody[EMOTE_ANIME_NAME_BODY2] = pceOld.m_OacBody[EMOTE_ANIME_NAME_BODY2];
        pceNew.m_OacFace[EMOTE_ANIME_NAME_FACE1] = pceOld.m_OacFace[EMOTE_ANIME_NAME_FACE1];
        pceNew.m_OacFace[EMOTE_ANIME_NAME_FACE2] = pceOld.m_OacFace[EMOTE_ANIME_NAME_FACE2];

        // Ownership moves: pceOld's fields are cleared so its OnDestroy does not dispose these
        // requests.
        pceNew.m_BodyEmoteAnimeLoaderCurrent = pceOld.m_BodyEmoteAnimeLoaderCurrent;
        pceNew.m_FaceEmoteAnimeLoaderCurrent = pceOld.m_FaceEmoteAnimeLoaderCurrent;
        pceOld.m_BodyEmoteAnimeLoaderCurrent = null;
        pceOld.m_FaceEmoteAnimeLoaderCurrent = null;
        pceOld.m_LoadedEmoteId = 0;
        pceOld.m_OacBody[EMOTE_ANIME_NAME_BODY1] = null;
        pceOld.m_OacBody[EMOTE_ANIME_NAME_BODY2] = null;
        pceOld.m_OacFace[EMOTE_ANIME_NAME_FACE1] = null;
        pceOld.m_OacFace[EMOTE_ANIME_NAME_FACE2] = null;
    }
}
