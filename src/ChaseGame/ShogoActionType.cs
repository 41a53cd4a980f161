namespace ChaseGame
{
    /// <summary>
    /// Values are fixed numbers exchanged with stored data; never renumber.
    /// </summary>
    public enum ShogoActionType
    {
        None = 0,
        Initial = 1,            // 新規登録

        /// <summary>
        /// Kept for its number even though marked unused.
        /// </summary>
        CharacterLevel =  2,    // （連携）キャラクターレベル　※未使用
        PlayDayCount = 3,       // プレイ日数（累計）
        PlayDayCountContinue = 4,       // 連続プレイ日数

        Skill = 5,              // 「ひけらかしスキル」かスキル発動
        Ability = 6,            // 「ひけらかしアビリティ」か「ひけらかし類」
        GameWin = 7,            // ゲーム勝利
        Chat = 8,               // チャット「ひけらかし類」か「武勇伝状態」
        SameChara6Match = 9,    // 「全員同じキャラでプレイした」か演出回数同じキャラでプレイか「今日はみんなでプレイした」
        Chain = 10,             // 「武勇伝状態」
        ShutterAttack = 11,     // 「武勇伝状態」
        EscapeBlockTurn = 12,   // 「ひけらかしスキル」か「阻止」
        OneTurnKill3 = 13,      // 「武勇伝状態」
        Warp = 14,              // 「武勇伝状態」
        BigJump = 15,           // 「武勇伝状態」
        Kill = 16,              // 「武勇伝状態」

        ShutterDestroy = 17,    // 「武勇伝状態」
        Assist = 18,            // 「ひけらかしスキル」
        Mvp = 19,               // 「ひけらかしアビリティ」
        PlayPlace = 20,         // 「ひけらかしスキル」

        // アイテム使用系
        Medal = 21,             // 「メダルを使用した」
        Dressup = 22,           // 「着替え／装着品変更を行った／おまけ／バッジを装着する」
    }
}
