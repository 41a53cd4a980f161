/*
 * Drives a player character's visual effects by looking up child objects under this transform from
 * the path tables on enable, wrapping each in an EffectSet keyed by effect type, and then stopping
 * everything so nothing carries over. Callers show or hide an effect by type through PlayEffect
 * and StopEffect, which toggle the child object and play or stop its particle system when one is
 * attached. Animator-driven effects run in coroutines that wait a few frames, poll the animator
 * until the clip has finished, and then deactivate the object. objCoroutineDict and a start/finish
 * count let overlapping Start and Finish requests share one running effect. Separate paths switch
 * only the emission of keep-enabled effects, scale the speed-up trail by a rate, and turn a goal
 * arrow toward a target every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame
{
    /// <summary>
    /// プレイヤーエフェクテクター
    /// </summary>
    public class PlayerCharaEffects : MonoBehaviour
    {
        /// <summary>
        /// After OnEnable every value here has an entry in m_ParticleEffects: most come from
        /// s_ParticlePath or s_GameObjectPath, and DEBUFF gets an empty set. StopAllEffect passes
        /// every value to StopEffect, which reads whatever GetEffect returns for it.
        /// </summary>
        public enum EffectType
        {
            JUMP,                       // ジャンプエフェクト
            SLIDE,                      // スライディングエフェクト
            DASH,                       // ダッシュエフェクト
            BUFF,                       // バフ：速度アップ
            STEALTH_BUFF,               // バフ：隠れ身状態
            DEBUFF,                     // デバフ：汎用
            GET_SPPED_SHOES,            // 加速アイテム取得
            DOWN,                       // ダウン
            STUN,                       // スタン
            LOSE_SPEED_SHOES,           // 加速アイテム脱落
            ONI,                        // 鬼陣営
            SADAKO_SENDER,              // 貞子：送信元
            SADAKO_RECEIVER,            // 貞子：送信先 プレイヤー
            ONISEARCH,                  // 鬼サーチ
            HIJUMP,                     // 高速ジャンプ
            KillerSliding,              // キラースライディング
            SKILL003_SENDER,            // 技：お守り・影響元
            SKILL003_SENDER2,           // 技：お守り：自分
            SKILL003_RECEIVER,          // 技：お守り・影響先1
            SKILL003_RECEIVER2,         // 技：お守り・影響先2
            SKILL002,                   // スキル002用エフェクト
            SKILL006_WAIT,              // スキル006-Wait用エフェクト：新型機雷パイプ改を設置中に持つ外部エフェクト
            SKILL006_FIRE,              // スキル006用エフェクト：送り火（発射時）
            SKILL008_ACTIVATE,          // スキル008用エフェクト：擬装：発動時
            SKILL008_START,             // スキル008用エフェクト：擬装：持久効果が始まった時
            SKILL008_EFFECT,            // スキル008用エフェクト：擬装：持久効果エフェクト
            SKILL009_ACTIVATE,          // スキル009用エフェクト：お告げ発動
            SKILL010_READY,             // スキル010用エフェクト：ミニチアモ準備エフェクト
            SKILL011_ACTIVATE,          // スキル011用エフェクト：ポイズンチェンジ発動
            SKILL011_HIT,               // スキル011用エフェクト：ポイズンチェンジ当てる側
            SKILL012_ACTIVATE,          // スキル012用エフェクト：初椿（発動時）
            SKILL012_HIT,               // スキル012用エフェクト：初椿投げる時
            SKILL013_SWING,             // スキル013用エフェクト：ヒエンジョーカー
            ITEM_USE_DASH_DRINK,        // ダッシュドリンク
            ITEM_USE_KEY,               // ルパンの鍵
            ITEM_USE_MAGICAL_STICK,     // ちーあモの魔法の杖
            ITEM_USE_POISON_BOTTLE,     // 毒薬ビン
            ABILITY_SPEED_UP,           // アビリティ：加速
            ABILITY_KURURU,             // アビリティ：クルル
            ABILITY_MIROKU,             // アビリティ：ミロク
            ABILITY_CHIAMO_00,          // アビリティ：ちーあも外部
            ABILITY_CHIAMO_01,          // アビリティ：ちーあも作らせる側
            MOAI_RING_HIT,              // モアイの輪エフェクト
            SKILL_TELEPORT,             // スキル：テレポート
        }

        /// <summary>
        /// Effects that stay active the whole time; only their particle emission is switched on or
        /// off, and each value is resolved through s_keepEnableParticlePath.
        /// </summary>
        public enum KeepEnableEffectType
        {
            TEAM_BUFF,
        }

        /// <summary>
        /// Selects how PlaySkillObjAnimation treats a request: All plays the current clip once and
        /// then tears the effect down, while Start and Finish are counted pairs driving the START
        /// and END animator triggers.
        /// </summary>
        public enum EffectAnimationType
        {
            /// <summary>
            /// ずっと
            /// </summary>
            All = 0,
            /// <summary>
            /// 開始
            /// </summary>
            Start = 1,
            /// <summary>
            /// 終了
            /// </summary>
            Finish = 2,
        }

        // エフェクト
        private EffectSet m_speedUpEffect = null;

        // パーティクルエフェクトセット
        private Dictionary<EffectType, EffectSet> m_ParticleEffects = new Dictionary<EffectType, EffectSet>();

        // 付けっぱなしエフェクトセット
        private Dictionary<KeepEnableEffectType, EffectSet> m_keepEnableParticleEffects = new Dictionary<KeepEnableEffectType, EffectSet>();

        /// <summary>
        /// Animator on the ArrowGoal child; its state integer comes from ArrowDisplayType, and its
        /// game object is what the arrow methods show and hide.
        /// </summary>
        private Animator m_ArrowAnimator;

        // オブジェエフェトクトコルーチン管理変数
        private Dictionary<EffectType, ObjEffectData> objCoroutineDict;

        // パーティクルパハ設定
        static readonly Dictionary<EffectType, string> s_ParticlePath = new Dictionary<EffectType, string>()
        {
            { EffectType.JUMP, "ef_jump/ef_loot" },
            { EffectType.SLIDE, "ef_sliding" },
            { EffectType.BUFF, "ef_buff" },
            { EffectType.STEALTH_BUFF, "ef_stealth" },
            { EffectType.GET_SPPED_SHOES, "ef_gemget" },
            { EffectType.DOWN, "ef_killed" },
            { EffectType.STUN, "ef_stun_loop" },
            { EffectType.LOSE_SPEED_SHOES, "ef_shoes_break" },
            // 貞子
            { EffectType.SADAKO_SENDER, "ef_skill_sada_005_myself" },
            { EffectType.SADAKO_RECEIVER, "ef_skill_sada_005" },
            // 鬼サーチ
            { EffectType.ONISEARCH, "ef_sonar" },
            // スキル001、高速ジャンプ
            { EffectType.HIJUMP, "ef_SkillHightJump" },
            // スキル004、キラースライディング
            { EffectType.KillerSliding, "ef_skill_killersliding" },
            // スキル003
            { EffectType.SKILL003_SENDER, "ef_skillamulet" },
            { EffectType.SKILL003_RECEIVER, "ef_skillamulet02" },
            { EffectType.SKILL003_RECEIVER2, "ef_skill_hekeijin_amulet" },
            // スキル006
            { EffectType.SKILL006_WAIT, "ef_skill_kureha00_loop" },
            { EffectType.SKILL006_FIRE, "ef_skill_kureha03_swing" },
            // スキル009
            { EffectType.SKILL009_ACTIVATE, "ef_skill_miroku_myself" },
            // スキル010
            { EffectType.SKILL010_READY, "ef_ability_chiamo" },
            // スキル011
            { EffectType.SKILL011_ACTIVATE, "ef_poison_change_01_myself" },
            { EffectType.SKILL011_HIT, "ef_poison_change" },
            // スキル012
            { EffectType.SKILL012_ACTIVATE, "ef_skill_syokitsubaki_myself" },
            // スキル013
            { EffectType.SKILL013_SWING, "ef_skill_joker_swing" },
            // アイテム
            { EffectType.ITEM_USE_DASH_DRINK, "ef_SkillRecoveryDash" },
            { EffectType.ITEM_USE_KEY, "ef_skill_act" },
            { EffectType.ITEM_USE_MAGICAL_STICK, "ef_transform_act" },
            { EffectType.ITEM_USE_POISON_BOTTLE, "ef_poison_act" },
            //アビリティ
            { EffectType.ABILITY_SPEED_UP, "ef_ability_buff" },
            // アビリティ：ちーあも
            { EffectType.ABILITY_CHIAMO_00, "ef_skill_chiamo_loop" },
            // モアイの輪
            { EffectType.MOAI_RING_HIT, "ef_moai_hit" },
            // スキル：テレポート
            { EffectType.SKILL_TELEPORT, "ef_return_act" },
        };

        // オブジェ設定
        static readonly Dictionary<EffectType, string> s_GameObjectPath = new Dictionary<EffectType, string>()
        {
            { EffectType.DASH, "ef_dash_trail" },
            { EffectType.ONI, "EfOniCmn" },
            { EffectType.SKILL002, "ef_skill_chinon" },
            { EffectType.SKILL003_SENDER2, "ef_skill_hakeijin" },
            // 技008：擬装
            { EffectType.SKILL008_ACTIVATE, "ef_skill_kururu" },
            { EffectType.SKILL008_START, "ef_skill_kururu_act" },
            { EffectType.SKILL008_EFFECT, "ef_skill_kururuaura" },
            { EffectType.SKILL012_HIT, "ef_skill_syokitsubaki_hit" },
            { EffectType.ABILITY_KURURU, "ef_skill_kururuability" },
            { EffectType.ABILITY_MIROKU, "ef_ability_miroku" },
            { EffectType.ABILITY_CHIAMO_01, "ef_ability_chiamo01" },
        };

        // 付けっぱなしエフェクトパハ設定
        static readonly Dictionary<KeepEnableEffectType, string> s_keepEnableParticlePath = new Dictionary<KeepEnableEffectType, string>()
        {
            { KeepEnableEffectType.TEAM_BUFF, "ef_buff_team" },
        };

        /// <summary>
        /// Pairs a particle system with the object that holds it. A set built from a particle
        /// system has both fields filled, a set built from a plain object has a null Effect so the
        /// null-conditional Play and Stop calls skip it, and an empty set such as DEBUFF has both
        /// fields null, so play, stop and IsPlaying all return early.
        /// </summary>
        private class EffectSet
        {
            private ParticleSystem effect;
            private GameObject obj;

            public EffectSet()
            {
                effect = null;
                obj = null;
            }

            public ParticleSystem Effect
            {
                get => effect;
                set
                {
                    effect = value;
                    // The holder object is taken from the assigned particle system, which keeps
                    // the two fields in step.
                    obj = effect.gameObject;
                }
            }

            public GameObject GameObject
            {
                get => obj;
                set
                {
                    // Clearing the particle reference means a set built this way is only ever
                    // activated and deactivated; PlayEffect never calls Play on it.
                    effect = null;
                    obj = value;
                }
            }
        }

        /// <summary>
        /// アニメーション再生用早見データ
        /// </summary>
        private class ObjEffectData
        {
            /// <summary>
            /// 実行中のコルーチン
            /// </summary>
            public Coroutine currentPlayCoroutine = null;

            /// <summary>
            /// countがいくつあるか
            /// </summary>
            public int count = 0;

            public ObjEffectData()
            {
                currentPlayCoroutine = null;
                count = 0;
            }
        }

        /// <summary>
        /// Rebuilds every lookup from scratch each time the component is enabled. transform.Find
        /// resolves each path relative to this transform, so a path containing a slash, as the JUMP
        /// entry does, reaches down to a grandchild. objCoroutineDict is recreated here, which
        /// drops any handles left from an earlier enable.
        /// </summary>
        void OnEnable()
        {
            m_speedUpEffect = new EffectSet();
            m_speedUpEffect.Effect = transform.Find("SpeedUpEffect").GetComponent<ParticleSystem>();

            objCoroutineDict = new Dictionary<EffectType, ObjEffectData>();

            // パーティクルエフェクトの設定
            foreach (var particlePath in s_ParticlePath)
            {
                // Indexer assignment overwrites an existing key instead of throwing, so the loops
                // can run again after a disable and re-enable.
                m_ParticleEffects[particlePath.Key] = new EffectSet
                {
                    Effect = transform.Find(particlePath.Value).GetComponent<ParticleSystem>(),
                };
            }

            // GameObjectのパーティクルエフェクトの設定
            foreach (var particlePath in s_GameObjectPath)
            {
                m_ParticleEffects[particlePath.Key] = new EffectSet
                {
                    GameObject = transform.Find(particlePath.Value).gameObject
                };
            }

            // 付けっぱなしエフェクトの設定
            foreach (var particlePath in s_keepEnableParticlePath)
            {
                // OnDisable does not clear this dictionary, so on re-enable these sets replace the
                // earlier ones under the same keys.
                m_keepEnableParticleEffects[particlePath.Key] = new EffectSet
                {
                    Effect = transform.Find(particlePath.Value).GetComponent<ParticleSystem>()
                };
            }

            // DEBUFF has no path in either table. An EffectSet with both fields null still gives
            // it a key, so lookups succeed and the null-object checks turn play and stop into
            // no-ops.
            m_ParticleEffects[PlayerCharaEffects.EffectType.DEBUFF] = new EffectSet();

            // The arrow is resolved once here. StopAllEffect, the last step of OnEnable, then
            // hides it, so it stays hidden until ShowArrow.
            GameObject ArrowIndicator = transform.Find("ArrowGoal").gameObject;
            m_ArrowAnimator = ArrowIndicator.GetComponent<Animator>();

            // だめ押し、もし前のシーンから残っていたらクリアする
            StopAllEffect();
        }

        /// <summary>
        /// Stops everything while the sets still exist and then drops the particle lookups;
        /// OnEnable rebuilds them the next time the component is enabled.
        /// </summary>
        void OnDisable()
        {
            StopAllEffect();
            m_speedUpEffect = null;
            m_ParticleEffects.Clear();
        }

        /// <summary>
        /// エフェクトを再生
        /// </summary>
        /// <param name="type">エフェクト種類</param>
        public void PlayEffect(EffectType type)
        {
            // Activates the holder object first and then plays its particle system when there is
            // one. For object-only sets, activation alone is what makes the effect appear.
            EffectSet effect = GetEffect(type);
            if (effect.GameObject == null)
            {
                return;
            }
            effect.GameObject.SetActive(true);

            effect.Effect?.Play();
        }

        /// <summary>
        /// エフェクトを再生しているか
        /// </summary>
        /// <param name="type">エフェクト種類</param>
        /// <returns>true: 再生中 false: 未再生</returns>
        public bool IsPlaying(EffectType type)
        {
            // Reports the holder object's own active flag rather than whether particles are still
            // alive, so a one-shot particle that has finished still counts as playing until
            // StopEffect deactivates it.
            EffectSet effect = GetEffect(type);
            if (effect.GameObject == null)
            {
                return false;
            }


            return effect.GameObject.activeSelf;
        }

        /// <summary>
        /// エフェクトを終了
        /// </summary>
        /// <param name="effect">エフェクト種類</param>
        public void StopEffect(EffectType effect)
        {
            // Mirrors PlayEffect: it deactivates the object and then stops its particle system. On
            // an effect that is already stopped, it simply repeats both steps.
            EffectSet effectObj = GetEffect(effect);
            if (effectObj.GameObject == null)
            {
                return;
            }
            effectObj.GameObject.SetActive(false);

            effectObj.Effect?.Stop();
        }

        /// <summary>
        /// 加速エフェクト
        /// </summary>
        /// <param name="rate">倍速率 = 加速率</param>
        public void SpeedUpEffect(float rate)
        {
            // A rate of exactly 0 stops the trail. Any other rate keeps it playing and sets
            // emission per distance to five times the rate; for example, a rate of 1.5 gives 7.5
            // per unit travelled.
            if (rate == 0f)
            {
                m_speedUpEffect.Effect?.Stop();
                return;
            }

            if (m_speedUpEffect.Effect != null)
            {
                // Play runs only when the system is not already playing, so repeated calls with
                // changing rates adjust emission without restarting the trail.
                if (!m_speedUpEffect.Effect.isPlaying)
                {
                    m_speedUpEffect.Effect.Play();
                }
                // The emission module is a struct handle, and assigning through this local copy
                // still writes to the particle system.
                var emission = m_speedUpEffect.Effect.emission;
                emission.rateOverDistance = rate * 5f;
            }
        }

        /// <summary>
        /// 登録してあるエフェクトを終了
        /// </summary>
        public void StopAllEffect()
        {
            // Walks every EffectType value, not only those currently shown, and then stops the
            // speed trail, hides the arrow and switches off the keep-enabled emissions.
            foreach (EffectType effect in Enum.GetValues(typeof(EffectType)))
            {
                StopEffect(effect);
            }

            m_speedUpEffect.Effect?.Stop();

            if (m_ArrowAnimator != null)
            {
                // Only the arrow object is hidden here and isEnableArrow is left unchanged, so a
                // later HideArrow(false) can show the arrow again.
                m_ArrowAnimator.gameObject.SetActive(false);
            }

            // 付けっぱなしエフェクト破棄
            foreach (KeepEnableEffectType effect in Enum.GetValues(typeof(KeepEnableEffectType)))
            {
                StopEmissionEffect(effect);
            }
        }

        /// <summary>
        /// 技002 発動エフェクト
        /// </summary>
        public void Skill002Start()
        {
            // Runs the restart as a coroutine so the one-frame gap between stopping and replaying
            // can happen. This handle is not kept.
            StartCoroutine(CoSkill002Start());
        }

        private IEnumerator CoSkill002Start()
        {
            // 一度視界不良エフェクトを強制的に終わらせる
            if (m_CoSkill002End != null)
            {
                // Cancelling a pending end monitor stops it from later deactivating the freshly
                // started effect when its end clip finishes.
                StopCoroutine(m_CoSkill002End);
                m_CoSkill002End = null;
            }
            // Deactivating the object and waiting one frame before PlayEffect activates it again
            // gives the object a full inactive frame, so the effect shows from a fresh activation.
            StopEffect(EffectType.SKILL002);
            yield return null;

            // エフェクトを表示
            PlayEffect(EffectType.SKILL002);
        }

        /// <summary>
        /// Handle of the running SKILL002 end monitor; it is null when no monitor is running.
        /// </summary>
        private Coroutine m_CoSkill002End;

        /// <summary>
        /// 技002 陰陽玉の回転
        /// </summary>
        public void Skill002Turn()
        {
            EffectSet effectObj = GetEffect(EffectType.SKILL002);
            if (effectObj.GameObject == null)
            {
                return;
            }

            // エフェクトのアニメーター取得
            var anim = effectObj.GameObject.GetComponent<Animator>();
            // Only sends the turn trigger. Whether the animation reacts depends on the transitions
            // in the controller on the SKILL002 object, which is expected to carry an Animator.
            anim.SetTrigger("turn");
        }

        /// <summary>
        /// 技002 終了開始
        /// </summary>
        public void Skill002End()
        {
            EffectSet effectObj = GetEffect(EffectType.SKILL002);
            if (effectObj.GameObject == null)
            {
                return;
            }

            // エフェクトのアニメーター取得
            var anim = effectObj.GameObject.GetComponent<Animator>();
            // The handle is stored so that a later Skill002Start can stop this monitor before it
            // hides the new effect.
            m_CoSkill002End = StartCoroutine(CoSkill002EndMonitor(anim));
        }

        /// <summary>
        /// エフェクトの終了モニタリング
        /// </summary>
        /// <param name="anim">エフェクトのアニメーター</param>
        /// <returns></returns>
        private IEnumerator CoSkill002EndMonitor(Animator anim)
        {
            // Endを送信
            anim.SetTrigger("end");
            // The one-frame wait lets the animator act on the end trigger before polling, so the
            // first state read is not the state it is leaving.
            yield return null;

            while (true)
            {
                var stateInfo = anim.GetCurrentAnimatorStateInfo(0);
                // A value above 1 means the state has played past one full length. The
                // no-transition and state-name checks make only ef_skill_chinon_end count; for
                // example, normalizedTime 1.02 on that state ends the loop, while the same value
                // on the previous state does not.
                if (stateInfo.normalizedTime > 1.0f && !anim.IsInTransition(0))
                {
                    if (stateInfo.IsName("ef_skill_chinon_end"))
                    {
                        break;
                    }
                }
                yield return null;
            }

            StopEffect(EffectType.SKILL002);
            // Skill002End stores the coroutine it starts, so CoSkill002Start can stop a running
            // monitor; the handle is cleared here once the monitor finishes.
            m_CoSkill002End = null;
        }

        /// <summary>
        /// 技012: 初椿開始
        /// </summary>
        public void Skill012Start()
        {
            // A second call cancels the monitor in flight and hides the hit effect at once, so the
            // new run starts from an inactive object.
            if (m_CoSkill012 != null)
            {
                StopCoroutine(m_CoSkill012);
                StopEffect(EffectType.SKILL012_HIT);
                m_CoSkill012 = null;
            }

            m_CoSkill012 = StartCoroutine(CoSkill012Monitor());
        }
        private Coroutine m_CoSkill012;
        private IEnumerator CoSkill012Monitor()
        {
            // Waits one frame before showing the hit effect, then another before reading its
            // Animator, and a third before polling.
            yield return null;

            PlayEffect(EffectType.SKILL012_HIT);

            yield return null;
            EffectSet effectObj = GetEffect(EffectType.SKILL012_HIT);
            if (effectObj.GameObject == null)
            {
                yield break;
            }

            Animator anim = effectObj.GameObject.GetComponent<Animator>();

            yield return null;

            while (true)
            {
                var stateInfo = anim.GetCurrentAnimatorStateInfo(0);
                // Here the comparison is at least 1, so exactly 1.0 on ef_skill_syokitsubaki_hit
                // already ends the loop.
                if (stateInfo.normalizedTime >= 1.0f && !anim.IsInTransition(0))
                {
                    if (stateInfo.IsName("ef_skill_syokitsubaki_hit"))
                    {
                        break;
                    }
                }
                yield return null;
            }

            StopEffect(EffectType.SKILL012_HIT);
            // Clearing the handle after a normal finish keeps the next Skill012Start from trying
            // to stop a coroutine that has ended.
            m_CoSkill012 = null;

        }

        /// <summary>
        /// Set by ShowArrow and cleared by DisableArrow. It gates HideArrow and is part of the
        /// condition that keeps each arrow loop running.
        /// </summary>
        private bool isEnableArrow = false;

        /// <summary>
        /// アニメーション再生開始
        /// </summary>
        /// <param name="type">エフェクト種類</param>
        /// <param name="trigger">エフェクトプレイタイプ(0: 単体, 1: 開始, 2: 終了)</param>
        public void PlaySkillObjAnimation(EffectType type, EffectAnimationType trigger)
        {
            // objCoroutineDict is null only before the first OnEnable, so earlier requests are
            // ignored. Data is looked up or created, and newly created data is stored only by the
            // branches that call Add.
            if (objCoroutineDict == null)
            {
                return;
            }

            ObjEffectData data;
            if (objCoroutineDict.ContainsKey(type))
            {
                data = objCoroutineDict[type];
            }
            else
            {
                data = new ObjEffectData();
            }

            switch (trigger)
            {
                case EffectAnimationType.All:
                    // すでに実行済みだったらリセットする
                    if (data.currentPlayCoroutine != null)
                    {
                        // A repeated All request cancels the running one, hides the effect and
                        // removes the entry, so the Add below does not hit a duplicate key.
                        StopCoroutine(data.currentPlayCoroutine);
                        StopEffect(type);
                        objCoroutineDict.Remove(type);
                    }
                    // CoSkillObjAnimation removes this entry itself when the clip ends, which lets
                    // the next All request start without cancelling anything.
                    data.currentPlayCoroutine = StartCoroutine(CoSkillObjAnimation(type));
                    objCoroutineDict.Add(type, data);
                    break;

                case EffectAnimationType.Start:
                    // count tracks overlapping Start requests. Only the first one, going from 0 to
                    // 1, starts the effect, and later ones just add to the count. For example, two
                    // Starts and one Finish leave the count at 1 with the effect still on, and the
                    // second Finish brings it to 0 and plays END.
                    if (data.count == 0)
                    {
                        // 前に実行してあればそれを停止
                        if (data.currentPlayCoroutine != null)
                        {
                            StopCoroutine(data.currentPlayCoroutine);
                            StopEffect(type);
                            data.currentPlayCoroutine = null;
                        }
                        // シーン開始時に残ってたらそれを破棄
                        if (objCoroutineDict.ContainsKey(type))
                        {
                            objCoroutineDict.Remove(type);
                        }
                        data.currentPlayCoroutine = StartCoroutine(CoPlayStartAnimation(type, data));
                        objCoroutineDict.Add(type, data);
                    }
                    data.count++;
                    break;

                case EffectAnimationType.Finish:
                    // A Finish with no stored data works on a fresh object: its count goes from 0
                    // to -1, is clamped back to 0 and is never stored, so nothing happens.
                    data.count--;
                    // カウントが0ならば今の状態を終了して初期化する
                    if (data.count == 0)
                    {
                        // The finish sequence removes the dictionary entry once the END clip
                        // completes, so the next Start builds fresh data.
                        data.currentPlayCoroutine = StartCoroutine(CoPlayFinishAnimation(type, data));
                    }
                    if (data.count < 0)
                    {
                        data.count = 0;
                    }
                    break;

                default:
                    // Reached only for a value outside the three named members, such as an integer
                    // cast to the enum type.
                    data.currentPlayCoroutine = null;
                    break;
            }
        }

        /// <summary>
        /// スキル演出のアニメーションを再生
        /// </summary>
        /// <param name="type">エフェクト種類</param>
        /// <returns></returns>
        private IEnumerator CoSkillObjAnimation(EffectType type)
        {
            // 1フレーム待つ
            yield return null;

            // One frame is waited before PlayEffect, one before reading the Animator, and one more
            // before sampling the clip, so the animator has entered its state by then.
            PlayEffect(type);

            // 1フレーム待つ
            yield return null;

            EffectSet effectObj = GetEffect(type);
            if (effectObj.GameObject == null)
            {
                yield break;
            }

            Animator anim = effectObj.GameObject.GetComponent<Animator>();

            // 1フレーム待つ
            yield return null;

            // クリップの取得しないと情報を取れない
            var clip = anim.GetCurrentAnimatorClipInfo(0);
            // clip[0] is captured once before the loop, so the loop waits for that particular
            // clip's state to reach the end of its length. It expects at least one clip to be
            // playing on layer 0.
            while (true)
            {
                var stateInfo = anim.GetCurrentAnimatorStateInfo(0);
                // ついでにアニメーションの名前が同じか確認する
                // AウからBウに変わるときに移動時間によって誤判定されるのを防ぐ
                if (stateInfo.normalizedTime >= 1.0f && !anim.IsInTransition(0) && stateInfo.IsName(clip[0].clip.name))
                {
                    break;
                }
                yield return null;
            }
            StopEffect(type);
            // Removing the entry marks the effect idle for the next All or Start request.
            objCoroutineDict.Remove(type);
        }

        /// <summary>
        /// アニメーション開始
        /// </summary>
        /// <param name="type">エフェクト種類</param>
        /// <param name="data">エフェクトデータ</param>
        /// <returns></returns>
        private IEnumerator CoPlayStartAnimation(EffectType type, ObjEffectData data)
        {
            // Unlike the All path, this activates the effect at once. After two frames it sets
            // START and clears any pending END, so a leftover END trigger cannot end the new run
            // straight away.
            PlayEffect(type);
            // 1フレーム待つ
            yield return null;

            EffectSet effectObj = GetEffect(type);
            if (effectObj.GameObject == null)
            {
                yield break;
            }

            Animator anim = effectObj.GameObject.GetComponent<Animator>();

            yield return null;
            anim.SetTrigger("START");
            anim.ResetTrigger("END");
            // Clearing the handle ends the start sequence. The effect stays active without a
            // coroutine until a Finish brings the count back to 0.
            data.currentPlayCoroutine = null;
        }

        /// <summary>
        /// アニメーション終了
        /// </summary>
        /// <param name="type">エフェクト種類</param>
        /// <returns></returns>
        private IEnumerator CoPlayFinishAnimation(EffectType type, ObjEffectData data)
        {
            // Sets END and resets any pending START. It samples the clip one frame later, when the
            // END state is expected to be current, and waits for that clip to complete before
            // hiding the effect and removing its entry.
            EffectSet effectObj = GetEffect(type);
            if (effectObj.GameObject == null)
            {
                yield break;
            }

            Animator anim = effectObj.GameObject.GetComponent<Animator>();

            // 1フレーム待つ
            yield return null;

            anim.SetTrigger("END");
            anim.ResetTrigger("START");

            // 1フレーム待つ
            yield return null;

            // クリップの取得しないと情報を取れない
            var clip = anim.GetCurrentAnimatorClipInfo(0);
            while (true)
            {
                var stateInfo = anim.GetCurrentAnimatorStateInfo(0);
                // ついでにアニメーションの名前が同じか確認する
                // AウからBウに変わるときに移動時間によって誤判定されるのを防ぐ
                if (stateInfo.normalizedTime >= 1.0f && !anim.IsInTransition(0) && (clip != null && clip.Length > 0 && stateInfo.IsName(clip[0].clip.name)))
                {
                    break;
                }
                yield return null;
            }
            StopEffect(type);
            if (objCoroutineDict.ContainsKey(type))
            {
                objCoroutineDict.Remove(type);
            }
            data.currentPlayCoroutine = null;
        }

        /// <summary>
        /// Returns the set for a type, or logs the type and returns null when it has no entry, for
        /// example after OnDisable has cleared the dictionary.
        /// </summary>
        private EffectSet GetEffect(EffectType effect)
        {
            if (m_ParticleEffects.ContainsKey(effect))
            {
                return m_ParticleEffects[effect];
            }
            else
            {
                Debug.Log(effect);
                return null;
            }
        }

        public void SetKeyPower(float power)
        {
            return;
        }

        /// <summary>
        /// 付けっぱなしエフェクト開始
        /// </summary>
        /// <param name="effect">エフェクトタイプ</param>
        public void PlayEmissionEffect(KeepEnableEffectType effect)
        {
            // Only the emission flag changes; the object stays active and its particle systems
            // keep running. Every ParticleSystem on the object and on its active children is
            // switched.
            EffectSet effectObj = GetEmissionEffect(effect);
            if (effectObj.GameObject == null)
            {
                return;
            }

            var childs = effectObj.GameObject.GetComponentsInChildren<ParticleSystem>();
            if (childs != null && childs.Length > 0)
            {
                foreach (ParticleSystem ef in childs)
                {
                    var emission = ef.emission;
                    emission.enabled = true;
                }
            }
        }

        /// <summary>
        /// 付けっぱなしエフェクト終了
        /// </summary>
        /// <param name="effect">エフェクトタイプ</param>
        public void StopEmissionEffect(KeepEnableEffectType effect)
        {
            // Turning emission off stops new particles from spawning while the particles already
            // alive run out their lifetimes.
            EffectSet effectObj = GetEmissionEffect(effect);
            if (effectObj.GameObject == null)
            {
                return;
            }

            var childs = effectObj.GameObject.GetComponentsInChildren<ParticleSystem>();
            if (childs != null && childs.Length > 0)
            {
                foreach (ParticleSystem ef in childs)
                {
                    var emission = ef.emission;
                    emission.enabled = false;
                }
            }
        }

        /// <summary>
        /// Same lookup as GetEffect, applied to the keep-enabled sets. Because OnDisable leaves
        /// these sets in place, they stay resolvable while the component is disabled.
        /// </summary>
        private EffectSet GetEmissionEffect(KeepEnableEffectType effect)
        {
            if (m_keepEnableParticleEffects.ContainsKey(effect))
            {
                return m_keepEnableParticleEffects[effect];
            }
            else
            {
                Debug.Log(effect);
                return null;
            }
        }

        /// <summary>
        /// The values start at 1 and are passed unchanged to the arrow animator's state integer.
        /// </summary>
        public enum ArrowDisplayType {
            TO_ENEMY = 1,               // 敵に向かう場合
            TO_GATE = 2,                // ゲートを開く場合
            IN_TUTORIAL = 3,            // チュートリアルの場合
        }

        /// <summary>
        /// 敵・フィールドを指す矢印を表示するめの関数
        /// </summary>
        /// <param name="target">目標オブジェ</param>
        /// <param name="type">矢印の表示スタイル</param>
        public void ShowArrow(Transform target, ArrowDisplayType type)
        {
            // The object is activated and the flag is set before the coroutine starts, so the loop
            // condition holds on its first check.
            if (m_ArrowAnimator != null)
            {
                m_ArrowAnimator.gameObject.SetActive(true);
                isEnableArrow = true;
                StartCoroutine(CoArrowUpdate(new WeakReference(target), type));
            }
        }

        /// <summary>
        /// 矢印シンボルを非表示にする
        /// </summary>
        /// <param name="isHide">非表示かどうか</param>
        public void HideArrow(bool isHide)
        {
            if (m_ArrowAnimator != null && isEnableArrow)
            {
                // Hides or re-shows the arrow without touching isEnableArrow, so running loops
                // keep turning it. After DisableArrow has cleared the flag, this does nothing.
                m_ArrowAnimator.gameObject.SetActive(!isHide);
            }
        }

        /// <summary>
        /// 矢印シンボルを非表示にする
        /// </summary>
        public void DisableArrow()
        {
            if (m_ArrowAnimator.gameObject!=null)
            {
                // Clearing the flag makes every running CoArrowUpdate loop exit at its next frame
                // check.
                isEnableArrow = false;
                m_ArrowAnimator.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 矢印の動きを調整する
        /// </summary>
        /// <param name="targetRef">目標オブジェ</param>
        /// <param name="type">矢印の表示スタイル</param>
        /// <returns></returns>
        private IEnumerator CoArrowUpdate(WeakReference targetRef, ArrowDisplayType type)
        {
            // アニメーターステート反映
            m_ArrowAnimator.SetInteger("state", (int)type);

            // Loops once per frame while the arrow is enabled and the target is alive and not
            // destroyed, so DisableArrow or StopAllEffect clearing the flag ends it. Each ShowArrow
            // call starts another such loop without stopping earlier ones.
            while (isEnableArrow && targetRef.IsAlive && (Transform)targetRef.Target != null)
            {
                // 目標への方向ベクトルを計算して、常に目標を向かせる
                Vector3 toVec = ((Transform)targetRef.Target).position - m_ArrowAnimator.transform.position;
                // LookRotation points the arrow's forward axis along the normalized vector from
                // the arrow to the target, so the rotation is recomputed every frame as either one
                // moves.
                m_ArrowAnimator.transform.rotation = Quaternion.LookRotation(toVec.normalized);
                yield return null;
            }
        }
    }
}
