/*
 * Kinds of failure an XRPC API request can end with, separating empty results, save, load,
 * check-in, check-out and gacha errors.
 */
using global::System;
using global::System.IO;
using global::System.Collections.Generic;
using global::System.Linq;
using global::UnityEngine;
using global::UnityEngine.Networking;
using global::JALTEDOR;

namespace ChaseGame.UserData
{
    // APIリクエスト処理が正常に終了しなかった時のエラー種別列挙型
    public enum XrpcMethodErrorType
    {
        /// <summary>
        /// Zero means success, so a default value reports no error.
        /// </summary>
        E_NON = 0,         // エラーなし
        E_NODATA,          // 0件エラー
        E_SAVE,            // セーブ
        E_LOAD,            // ロード
        E_CHECK_IN,        // チェックインで予期しないエラーが発生
        E_CHECK_IN_ALREADY,// チェックイン（チェックイン済みと判断された場合）
        E_CHECK_OUT,       // チェックアウト
        E_GACHA,           // ガチャ
        E_GACHA_SCHEDULE,  // ガチャスケジュールが見れてないかもしれない
    }
}
