using static ChaseGame.PlayerCharaEffects;
using UnityEngine;

/// <summary>
/// Per-player visual and sound effect hooks; most effects come as Start/Stop pairs, and a Start
/// without its matching Stop leaves the effect running.
/// </summary>
public interface IChasePlayerEffect
{
    /// <summary>
    /// Per the note here, the effect keeps going after the call until something else ends it.
    /// </summary>
    void JumpEffect();//ジャンプしたときのエフェクト開始（開始後なっている間はエフェクトが続く）
    void SlidingEffect();//走っているときに鳴るエフェクト開始
    void StartDashEffect();//ダッシュを始めたとき
    /// <summary>
    /// Pairs with StartDashEffect; call it whenever the dash ends so the dash effect does not
    /// linger.
    /// </summary>
    void StopDashEffect();
    void DownEffect();//ダウン状態になる
    /// <summary>
    /// Rate and ratio are passed through unchanged; their scale is set by the implementation.
    /// </summary>
    void GetSpeedShoesEffect(float rate);//スピード有効（スピードシューズ使用中）常時効果状態の開始
    void LoseSpeedShoesEffect(float rate);//スピード終了（スピードシューズ終了中）常時効果終了
    /// <summary>
    /// The steady state used while speed shoes are not held or not in effect.
    /// </summary>
    void SpeedShoesEffect(float ratio);//一般状態での常時状態（持っていない、効果外であること）
    void StartStunEffect();
    void StopStunEffect();

    //オニの効果
    void StartOniEffect();
    /// <summary>
    /// Pairs with StartOniEffect.
    /// </summary>
    void StopOniEffect();

    void StartBuffEffect();
    void StopBuffEffect();
    void StartTeleportEffect();
    void StopTeleportEffect();

    //隠れ身効果発動
    void StartStealthBuffEffect();
    
    //隠れ身終了
    void StopStealthBuffEffect();
    
    //赤ダッシュパーティクル開始
    void Skill005SenderEffect();

    /// <summary>
    /// Pairs with StopCursedSadakoEffect; each Start should be matched by one Stop.
    /// </summary>
    void StartCursedSadakoEffect();

    void StopCursedSadakoEffect();

    void HiJumpEffect();//ちあもがジャンプをしたときに

    void StartKillerSlidingEffect();

    
    /// <summary>
    /// Power value for the key charge display; its range is set by the implementation.
    /// </summary>
    void SetKeyPower(float power);
    /// <summary>
    /// ミロク黄金スパーク発射時のエフェクト
    /// </summary>
    void Skill003SenderEffect();

    /// <summary>
    /// ミロク黄金スパーク着弾時のエフェクト
    /// </summary>
    void Skill003ReceiverEffect();

    /// <summary>
    /// 【スキル002】我慢舌開始時にかかるエフェクト
    /// </summary>
    void Start002Effect();

    /// <summary>
    /// 【スキル002】我慢舌ターン時エフェクト
    /// </summary>
    void Turn002Effect();

    /// <summary>
    /// 【スキル002】我慢舌終了時のエフェクト
    /// </summary>
    void Stop002Effect();

    /// <summary>
    /// 【スキル006】チャージ開始
    /// </summary>
    void Start006WaitEffect();

    /// <summary>
    /// 【スキル006】チャージ終了
    /// </summary>
    void Stop006WaitEffect();

    /// <summary>
    /// 【スキル006】発射し始めのエフェクト
    /// </summary>
    void Start006FireEffect();

    /// <summary>
    /// [スキル008] 発動時のエフェクト
    /// </summary>
    void Start008ActivateEffect();

    /// <summary>
    /// [スキル008]開始時のエフェクト
    /// </summary>
    void Start008StartEffect();

    /// <summary>
    /// [スキル008]常時エフェクト
    /// </summary>
    void Start008LoopEffect();

    /// <summary>
    /// 【スキル008】終了時のエフェクト
    /// </summary>
    void Stop008LoopEffect();

    /// <summary>
    /// 【スキル009】発動時のエフェクト
    /// </summary>
    void Start009ActivateEffect();

    /// <summary>
    /// スキル010:どっかんドーン（専用SE）を準備する
    /// </summary>
    void StartSkill010ReadyEffect();

    /// <summary>
    /// スキル010:どっかんドーン（専用SE）の発動演出を行う
    /// </summary>
    void StopSkill010ReadyEffect();

    /// <summary>
    /// 【スキル011】発動時のエフェクト
    /// </summary>
    void Start011ActivateEffect();

    /// <summary>
    /// 【スキル011】ヒット時のエフェクト
    /// </summary>
    void Start011HitEffect();

    /// <summary>
    /// 【スキル012】発動時のエフェクト
    /// </summary>
    void Start012ActivateEffect();

    /// <summary>
    /// 【スキル012】ヒット時のエフェクト
    /// </summary>
    void Start012HitEffect();

    /// <summary>
    /// 【スキル013】ちじゅうゴーヤ発射エフェクト
    /// </summary>
    void Start013FireEffect();


    /// <summary>
    /// 矢印を指定した先に向ける
    /// </summary>
    void ShowArrow(Transform target, ArrowDisplayType type, float sec);

    /// <summary>
    /// Overload without a duration; the arrow stays until HideArrow or DisableArrow.
    /// </summary>
    void ShowArrow(Transform target, ArrowDisplayType type);

    /// <summary>
    /// Takes a flag rather than hiding outright, so the same call also shows the arrow again.
    /// </summary>
    void HideArrow(bool isHide);

    void DisableArrow();

    void SkillSearchEffect();

    /// <summary>
    /// Item use effects, one method per item kind.
    /// </summary>
    void ItemDashDrink();
    void ItemKey();
    void ItemMagicalStick();
    void ItemPoisonBottle();
    void AbilitySpeedUp();

    /// <summary>
    /// Pairs with StopTeamBuffEffect.
    /// </summary>
    void StartTeamBuffEffect();

    void StopTeamBuffEffect();

    //特性[くるるのワープを強化する]発動演出
    void StartKururuAbilityEffect();
    //くるる特性の演出停止
    void StopKururuAbilityEffect();

    //特性発動[効果時間/30%アップ、煙幕効果付与]
    void StartChiamoAbilityEffect();
    /// <summary>
    /// Pairs with StartChiamoAbilityEffect.
    /// </summary>
    void StopChiamoAbilityEffect();

    //特性のねばねば演出
    void StartMirokuAbilityEffect();
    /// <summary>
    /// Pairs with StartMirokuAbilityEffect.
    /// </summary>
    void StopMirokuAbilityEffect();

    //モアイの輪のヒットモーション
    void StartMoaiRingHitEffect();
}
