namespace ChaseGame.BattleBuffConstants
{
    /// <summary>
    /// BattleEffectDefine.xlsで記載した名前を型として生成
    /// NexusDesignerを参照して編集
    /// </summary>

    // 効果の発生元
    public enum BuffSource
    {
        /// <summary>
        /// Where a buff comes from; NONE sits last at 4, not at 0.
        /// </summary>
        SKILL = 0,
        ABILITY = 1,
        ITEM = 2,
        AREA = 3,
        NONE = 4,
    }

    // 効果の対象
    public enum BuffTarget
    {
        /// <summary>
        /// Category of stat a buff touches; each has its own Effect*Type enum below.
        /// </summary>
        MOVE_SPEED = 0,
        DASH_GAUGE = 1,
        SKILL_GAUGE = 2,
        KEY_POWER = 3,
        HIDE = 4,
        STUN = 5,
        CHARACTER_CONTROL = 6,
        CHARACTER_ADDPOWER = 7,
        GIMMICK = 8,
        ITEM = 9,
        OTHER = 10,
        NONE = 11,
    }

    /// <summary>
    /// ※order列は必ず「連番」で定義して下さい
    ///   数値が飛んだり重複したりすると、サーバとの情報交換の時に整合性が取れなくなります
    /// </summary>
    public enum EffectGimmickType
    {
        /// <summary>
        /// Values must be consecutive from their start, or server and client disagree on which
        /// effect a number means.
        /// </summary>
        SHUTTER_DAMAGE_UP = 0,
        WAIT_WARP_TIME_RATE = 1,
    }

    /// <summary>
    /// ※order列は必ず「連番」で定義して下さい
    ///   数値が飛んだり重複したりすると、サーバとの情報交換の時に整合性が取れなくなります
    /// </summary>
    // プレイヤー自身にかかる能力効果の追加種別
    public enum EffectBattlePlayerType
    {
        /// <summary>
        /// Sequential from 0; a gap or duplicate breaks the server exchange.
        /// </summary>
        JUMPABLE_WALL = 0,    // [飛眼の巻]
        LIMIT_FALL_SPEED = 1,    // [瞬足の巻]
    }

    /// <summary>
    /// ※order列は必ず「連番」で定義して下さい
    ///   数値が飛んだり重複したりすると、サーバとの情報交換の時に整合性が取れなくなります
    /// </summary>
    public enum EffectStunType
    {
        /// <summary>
        /// INVALID 0 so an unset stun type is never read as a real effect.
        /// </summary>
        INVALID = 0,
        STUN_TIME_RATE = 1,    // [誘(いざな)いの矢]
        ADD_STUN_TIME_SHUTTER = 2,    // [ドンガラガッシャンの巻]
    }

    /// <summary>
    /// ※order列は必ず「連番」で定義して下さい
    ///   数値が飛んだり重複したりすると、サーバとの情報交換の時に整合性が取れなくなります
    /// </summary>
    public enum EffectSpeedUpType
    {
        /// <summary>
        /// DASH_SPEED is only for dashing; COMMON_SPEED covers every other movement.
        /// </summary>
        DASH_SPEED = 0,    // ダッシュ速度影響値
        COMMON_SPEED = 1,    // ダッシュ以外での速度影響値
        COMMON_SPEED_NON_ADD = 2,    // [健脚の巻]
    }

    /// <summary>
    /// ※order列は必ず「連番」で定義して下さい
    ///   数値が飛んだり重複したりすると、サーバとの情報交換の時に整合性が取れなくなります
    /// </summary>
    public enum EffectDashGaugeType
    {
        /// <summary>
        /// Append new types at the next number; never reorder.
        /// </summary>
        INVALID_CONSUME = 0,
        CONSUME_RATE = 1,    // [疾鶻の翔]
        RECOVERY_RATE = 2,    // [健脚の巻]
        PENALTY_TIME_RATE = 3,    // [イヌワシの拍車]
        CHANGE_FIXED_VAL = 4,    // [封術:焔]
        MAX_GAUGE_RATE = 5,    // ダッシュゲージ最大量割合加算
    }

    /// <summary>
    /// ※order列は必ず「連番」で定義して下さい
    ///   数値が飛んだり重複したりすると、サーバとの情報交換の時に整合性が取れなくなります
    /// </summary>
    public enum EffectSkillGaugeType
    {
        /// <summary>
        /// The MAIN and SUB charge values are split so the two skills fill independently.
        /// </summary>
        CONSUME_RATE = 0,    // [六花の陣]
        RECOVERY_RATE = 1,    // [飛鳥の陣]
        CHANGE_FIXED_VAL = 2,    // [封術:焔]
        CHANGE_FIXED_VAL_MAIN_SKILL = 3,    // ヒトメインスキル用チャージ系
        CHANGE_FIXED_VAL_SUB_SKILL = 4,    // ヒトサブスキル用チャージ系
        STEAL_FIXED_VAL = 5,    // 「スキルを盗む」用
    }

    /// <summary>
    /// ※order列は必ず「連番」で定義して下さい
    ///   数値が飛んだり重複したりすると、サーバとの情報交換の時に整合性が取れなくなります
    /// </summary>
    public enum EffectKeyPowerType
    {
        /// <summary>
        /// Nine consecutive values, 0 to 8; the next addition takes 9.
        /// </summary>
        GET_KEYPOWER_RATE = 0,    // [心身の巻]
        CAPTURE_KEYPOWER_FIXED_VAL = 1,    // [一心不乱の巻]or[死合(しあい)の章平 ]
        LOST_KEYPOWER_RATE = 2,    // [守護の気]
        CHAIN_KEYPOWER_RATE = 3,    // [一心不乱の巻]
        CHANGE_FIXED_VAL = 4,    // [封術:焔]
        CHANGE_VAL_RATE = 5,    // [煉丹の章]
        CHARGE_SPEED_RATE = 6,    // [心身の巻]、チャージスキルの速さに影響するパラメタ
        AUTO_CHARGE_KEYPOWER = 7,    // [速心の巻]
        MEDAL = 8,
    }

    /// <summary>
    /// ※order列は必ず「連番」で定義して下さい
    ///   数値が飛んだり重複したりすると、サーバとの情報交換の時に整合性が取れなくなります
    /// </summary>
    public enum EffectHideType
    {
        /// <summary>
        /// MINIMAP entries apply only to the Hito side.
        /// </summary>
        ALL_STEALTH = 0,    // [封術:蝕]、[隠蓑の章参]
        HIDE_NAME_PLATE = 1,    // [一眼の巻]、[常世(とこよ)の章陸]
        HIDE_NAME_PLATE_INRANGE = 2,
        HIDE_NAME_PLATE_OUTRANGE = 3,    // [皐月(さつき)の章伍]
        REVIVE_STEALTH_TIME = 4,    // [一進一退の巻]
        SEARCH_ENEMY = 5,    // [長閑(のど)の章玖]
        HIDE_MINIMAP_ICON = 6,    // ミニマップ鬼非表示（ヒトのみ）
        DISPLAY_MINIMAP_ICON = 7,    // ミニマップ鬼常時表示（ヒトのみ）
        ADD_STEALTH_TIME = 8,    // ステルス時間追加
    }

    /// <summary>
    /// ※order列は必ず「連番」で定義して下さい
    ///   数値が飛んだり重複したりすると、サーバとの情報交換の時に整合性が取れなくなります
    /// </summary>
    public enum EffectItemType
    {
        /// <summary>
        /// Four values, 0 to 3; keep consecutive.
        /// </summary>
        GET_ITEM = 0,    // [実荘(じっそう)の章伍]
        UNUSABLE_ITEM = 1,    // [五里霧中の巻]
        EXTEND_ITEM_EFFECT = 2,    // アイテム効果延長
        DIRECTION = 3,
    }

    /// <summary>
    /// ※order列は必ず「連番」で定義して下さい
    ///   数値が飛んだり重複したりすると、サーバとの情報交換の時に整合性が取れなくなります
    /// </summary>
    public enum EffectCharacterControlType
    {
        /// <summary>
        /// Eight consecutive values, 0 to 7.
        /// </summary>
        JUMPABLE_ON_WALL = 0,    // [猿飛の巻]
        DASHABLE_IN_ACTION = 1,    // [属傀儡(たらしくぐつ)]
        GRAVITATIONAL_ACCELERATION = 2,    // [うさぎの拍車]
        SET_FALL_VELOCITY_MIN = 3,    // [単騎駈(たんきが)け]
        ADD_TARGET_NAVI_TIME = 4,    // [千里眼の章弐]
        ADD_POWER = 5,    // [封術:焔]
        ADD_JUMP_POWER = 6,    // [疾鶻の翔]
        FORCE_HIJUMP = 7,    // 強制ハイジャンプ
    }

    /// <summary>
    /// ※order列は必ず「連番」で定義して下さい
    ///   数値が飛んだり重複したりすると、サーバとの情報交換の時に整合性が取れなくなります
    /// </summary>
    public enum EffectOtherType
    {
        /// <summary>
        /// Three consecutive values; the next addition takes 3.
        /// </summary>
        ADD_CHAIN_TIME = 0,    // [五里霧中の巻]
        ZOOMOUT_CAMERA = 1,    // カメラフィルター「ズームアウトカメラ」（Ver3.16）
        PCR = 2,
    }
}
