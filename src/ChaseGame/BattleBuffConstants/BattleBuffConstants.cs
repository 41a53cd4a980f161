/// <summary>
/// Chaseゲーム内において、バトルLv、アイテム、スキルで使用されるバフ＆デバフの定数
/// 設計仕様書（BFrostPreReal/設計/02_論理アーキテクチャ.md）の変数定義の部分に対応
/// </summary>
namespace ChaseGame.BattleBuffConstants
{

    /// <summary>
    /// 【なんのバフ？】速度
    /// 【ソースは？】:スキル上昇の靴, 逃走速度上昇スキルの効果
    /// </summary>
    public class SpeedBuff
    {
        /// <summary>
        ///【なんのバフ？】逃走速度
        ///【ソースは？】スキル、上昇の靴の効果
        /// </summary>
        public const float SPEED_UP_SHOES_ADD_SPEED = 0.2f;
        /// <summary>
        ///【なんのバフ？】逃走速度
        ///【ソースは？】アイテム、疾駆の羽マウディッデスの効果
        /// </summary>
        public const float HIJUMP_FEATHER_MAUDITES_ADD_SPEED = 0.8f;
    }

    /// <summary>
    /// 【なんのバフ？】:ダッシュゲージ(イカサマ100％ガウルンの使用か、CloseTheGapBuff有効時しか、アクセスエラーになるおそれがあるんだよね)
    /// 【ソースは？】:アイテム、ダッシュドリンクの効果
    /// </summary>
    public class DashGaugeBuff
    {

        /// <summary>
        ///【なんのバフ？】ダッシュゲージ
        ///【ソースは？】アイテム、ダッシュドリンクの効果
        /// </summary>
        public const float DASH_DRINK_ADD_GAUGE = 100f;
    }

    /// <summary>
    /// 【なんのバフ？】:キーパワー
    /// 【ソースは？】:アイテム、ポイズンボトルの使用か、BattleLv、AbilityItemLogを使う
    /// </summary>
    public class KeyPowerBuff
    {
        /// <summary>
        /// 【ソースは？】:アイテム
        /// </summary>
        public class ByItem
        {
            /// <summary>
            ///【なんのバフ？】キーパワー
            ///【ソースは？】アイテム、キーパワーボックスの効果
            /// </summary>
            public const int KEY_POWER_BOX_ADD_KEYPOWER = 30;
            /// <summary>
            ///【なんのバフ？】キーパワー
            ///【ソースは？】アイテム、ポイズンボトルの効果
            /// </summary>
            public const float POISON_BOTTLE_REDUCE_RATE = 0.5f;
        }
    }

    /// <summary>
    /// スキルゲージ(ClosedTheGapに有効時しか、アクセスエラーになるおそれがあるんだよね
    /// </summary>
    public class SkillGaugeBuff
    {
        /// <summary>
        ///【なんのバフ？】スキルゲージ
        ///【ソースは？】アイテム、ポイズンボトルの効果
        /// </summary>
        public const float POISON_BOTTLE_ADD_GAUGE = -10;
        /// <summary>
        /// 【ソースは？】:スキル
        /// </summary>
        public class ByAbility
        {

            /// <summary>
            /// 【なんのバフ？】スキルゲージ消費スピードの増加率の最大
            ///【ソースは？】スキル PerSecondSkillGaugeConsumeRateCorrection
            /// </summary>
            public const float CONSUME_RATE_MAX = 1.0f;
            /// <summary>
            /// 【なんのバフ？】スキルゲージ消費スピードの増加率の最小
            ///【ソースは？】スキル PerSecondSkillGaugeConsumeRateCorrection
            /// </summary>
            public const float CONSUME_RATE_MIN = -0.2f;
            /// <summary>
            /// 【なんのバフ？】スキルゲージ回復スピードの増加率の最大
            ///【ソースは？】スキル PerSecondSkillGaugeRecoveryRateCorrection
            /// </summary>
            public const float RECOVERY_RATE_MAX = 1.0f;
            /// <summary>
            /// 【なんのバフ？】スキルゲージ回復スピードの増加率の最小
            ///【ソースは？】スキル PerSecondSkillGaugeRecoveryRateCorrection
            /// </summary>
            public const float RECOVERY_RATE_MIN = -0.5f;
            /// <summary>
            ///【なんのバフ？】スキルゲージ
            ///【ソースは？】スキル SkillGaugeStealCorrection
            /// </summary>
            public const float STEAL_RATE_MAX = 20;
            /// <summary>
            ///【なんのバフ？】スキルゲージ
            ///【ソースは？】スキル SkillGaugeStealCorrection
            /// </summary>
            public const float STEAL_RATE_MIN = 0f;
        }
    }

    /// <summary>
    /// 【なんのバフ？】: Hide[True|False]距離（追跡者探知、オバケ鶏の位置把握に使われる
    /// 【ソースは？】:アイテム、魔法のスティックの使用か、AbilityItemLogを使う
    /// </summary>
    public class HideBuff
    {
        /// <summary>
        ///【なんのバフ？】Hide[True|False]距離（追跡者探知、オバケ鶏の位置把握に使われる）
        ///【ソースは？】アイテム、魔法のスティックの効果
        /// </summary>
        public const float HIDE_DISTANCE_MAGICAL_STICK = 20f;
    }

    /// <summary>
    /// バフ＆デバフの共通設定
    /// </summary>
    public class CommonBuff
    {
        /// <summary>
        /// 【どのバフ】：バフ＆デバフを有効にする時の回数
        /// 【ソースは？】：バフ＆デバフの共通設定
        /// </summary>
        public const int VALID = 1;
    }
}
