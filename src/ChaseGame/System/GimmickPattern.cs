using UnityEngine;

namespace ChaseGame.System
{
    /// <summary>
    /// Order defines each pattern's integer value; insert new entries before Max only.
    /// </summary>
    public enum GimmickPattern
    {
        Demo_Logo,              // タイトル。デモ画面ロゴ
        Demo_Move,              // タイトル。デモ画面移動
        Title,                  // タイトル。クレジット投入待ち状態
        Title_To_Entry,         // タイトル。クレジット投入時遷移状態
        Entry,                  // エントリー
        Caution,                // 注意事項
        CharaSel,               // チーム、キャラクター選択
        CharaSel_Hito_State,    // チーム、キャラクター選択・ひと状態
        CharaSel_Oni_State,     // チーム、キャラクター選択・鬼状態
        Tutorial,		        // チュートリアル
        Matching_Wait,          // マッチングウェイト
        Matching_Complete,      // マッチング完了演出
        Game_Hito_State,        // ゲーム。ひと状態
        Game_Oni_State,         // ゲーム。鬼状態
        Game_Caught,            // ゲーム。捕まり状態
        Game_Change_To_Hito,    // ゲーム。鬼からひとに切り替わる時
        Game_Change_To_Oni,     // ゲーム。ひとから鬼に切り替わる時
        Game_Hito_State_RemainTime60Sec, // ゲーム。ひと状態、残り60秒
        Game_Oni_State_RemainTime60Sec,  // ゲーム。鬼状態、残り60秒
        Game_Fever,             // ゲーム。シャッター解放状態
        Game_Hito_State_NearOni,// ゲーム。ひと状態で鬼が迫ってきた状態
        Result_Win,             // リザルト。勝利
        Result_Lose,            // リザルト。敗北
        Result_Draw,            // リザルト。引き分け
        Continue,
        GameOver,               // クレジット終了でタイトルに戻る演出
        GachaSel,               // 装備品ガチャ、ドラムセレクト
        GachaGetNormal,         // 装備品ガチャ、ドラム結果演出通常版
        GachaGetOmake,          // 装備品ガチャ、ドラム結果演出おまけ
        GachaShutterNormal,     // 装備品ガチャ、シャッター通常版
        GachaShutterOmake,      // 装備品ガチャ、シャッターおまけ

        /// <summary>
        /// Max equals the number of real patterns and is used for sizing; Non is -1 so it never
        /// collides with an index.
        /// </summary>
        Max,
        Non = -1,		// 値がない時
    };
}
