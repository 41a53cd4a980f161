/*
 * Player state events that listeners such as effects subscribe to: movement, jumps, warps, slides,
 * attacks, charges, skills, dashes, role changes, going down, spawning and battle start.
 */
using global::System;
using global::System.Collections.Generic;

namespace ChaseGame
{
    /// <summary>
    /// エフェクト作る一連の処理が今後全俺感でかつ
    /// 呼ばれる方法が関係性に応じて変わることは予想される。（ネットワークゲーム、リプレイ表示、ほか改修の可能性）
    /// 外部からEvenntをこの型内部の対象に依存した引数設定と与えて外部で定義を管理する形態を変え
    /// 親は、表示・非表示の統括して独自の態様に応変できる様にしておくとよい
    /// </summary>	
    public interface IChasePlayerStateObserver
    {
        event Action OnUpdatePos;
        /// <summary>
        /// Jump, big jump, slide, charge and dash come as Begin and End pairs, so a listener that
        /// shows something on Begin should clear it on End.
        /// </summary>
        event Action OnBeginJump; // アクションジャンプ
        event Action OnEndJump;
        event Action OnBeginBigJump;	// 大ジャンプ
        event Action OnEndBigJump;
        event Action OnWarpPosition;
        event Action OnBeginSliding;	// ダッシュ
        event Action OnEndSliding;
        event Action OnAttack; // 攻撃
        event Action OnBeginCharge;  // チャージ開始
        event Action OnEndCharge;	// チャージ終了
        /// <summary>
        /// Passes the parameters of the skill that fired.
        /// </summary>
        event Action<SkillDataParam> OnTriggerSkill; // スキル実行
        event Action OnBeginDash; // アクション系入力
        event Action OnEndDash; // アクション系入力
        event Action<GameConstants.Role> OnChangeRole; // 役割が変更された
        event Action<bool> OnDown; // 死んだ。トリガー起動に影響するのでシールド貫通した時はtrue
        event Action OnSpawn; // 登場
        event Action OnReadyBattle;	// 試合開始
    }
}
