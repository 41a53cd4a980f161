namespace ChaseGame.UserData
{
    /// <summary>
    /// ゲーム用1.0のXRPC通信で利用している情報のEnum
    /// </summary>
    ///
    /// <summary>
    /// ユーザーデータや自クレジット(その筐体の遊び)、他クレジット(履歴などの閲覧経験としての遊び)
    /// XRPC通信のリクエストに必要な接続タイプ
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// Each value is a bit position in the request; for example CHECK_IN with LOAD_ALL gives 1
        /// | 4 = 5.
        /// </summary>
        CHECK_IN = 0,       // リクエスト1bit目
        CHECK_OUT = 1,      // リクエスト2bit目
        LOAD_ALL = 2,       // リクエスト3bit目　通信コネクションからゲーム取得できるすべての情報
        LOAD_USER_DATA = 3, // リクエスト4bit目
        LOAD_GACHA = 4,     // リクエスト5bit目
        LOAD_RANKING = 5,   // リクエスト6bit目
        /// <summary>
        /// SAVE uses bit 6, value 64; a new type would take bit 7.
        /// </summary>
        SAVE = 6            // リクエスト7bit目
    }

    /// <summary>
    /// イベント種別
    /// </summary>
    public enum Event
    {
        /// <summary>
        /// Event kinds exchanged over the connection; values are fixed.
        /// </summary>
        LocationTest_1 = 0,
    }
}
