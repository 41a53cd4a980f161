/*
 * Sends game records to a server-side store through XrpcMethodSaveResult, with one coroutine per
 * kind of record. Each coroutine clears the shared isError flag, turns its payload into JSON with
 * JsonUtility, and issues one Request with a fixed key and segment. It then yields on a new
 * XrpcResponseHelperSimple until the call finishes and copies the helper's error state into
 * isError. Requests on the "REFID" segment pass a player id, while those on "PCBID" pass null.
 * Every coroutine writes the same flag, so start one, wait for it to end and read isError before
 * starting another on the same instance.
 */
using System.Collections;
using UnityEngine;
using static JALTEDOR.OblazaXrpcModule;

namespace JALTEDOR
{
    /// <summary>
    /// The only state is isError. Each coroutine must be run by a coroutine runner such as Unity's
    /// StartCoroutine, because an iterator body does not execute until it is advanced.
    /// </summary>
    public class NetGameData
    {
        /// <summary>
        /// 例外が起きたかどうか
        /// </summary>
        public bool isError { get; set; }

        /// <summary>
        /// インカム情報をクラウドへ保存します。
        /// この関数呼び出しが必要かどうかはタイトル側の方針に従って下さい。
        /// </summary>
        /// <param name="refid">プレイヤーID</param>
        /// <param name="credit">投入したコイン</param>
        /// <param name="yen">コインの値段</param>
        /// <param name="paseli">ぱせりカードの使用金額</param>
        /// <param name="gacha_num">ガチャボタンを押した回数</param>
        /// <param name="continue_num">コンティニューした回数</param>
        public IEnumerator CoSaveIncomeData(
            string refid, int credit, int yen, int paseli,
            int gacha_num, int continue_num,int coin2credit,int up2credit
            )
        {
            GameDataJson_incomedata payload = new GameDataJson_incomedata();
            // Cleared before the request so that a failure from an earlier call does not linger;
            // it is set back to true below only when the helper reports an error.
            isError = false;

            payload.credit = credit;
            payload.credit_price = yen;
            payload.paseli = paseli;
            // Each call counts as exactly one play, and extention_num below is always sent as 0,
            // so no caller value reaches that field.
            payload.play_num = 1;
            payload.gacha_num = gacha_num;
            payload.continue_num = continue_num;
            payload.extention_num = 0;
            payload.coin2credit = coin2credit;
            payload.up2credit = up2credit;
            var helper = new CYNEBEX.XrpcResponseHelperSimple();

            // The sixth argument is the sum of the paseli amount and the coin price, not the coin
            // count: with yen 100 and paseli 200 it is 300, whatever credit is.
            XrpcMethodSaveResult.Request("incomedata", "REFID", refid, 0, JsonUtility.ToJson(payload),
                    payload.paseli + payload.credit_price, helper.Callback);
            // Suspends this coroutine until the helper reports the request finished, so the error
            // check below sees the final outcome.
            yield return helper.CoWaitForXrpcFinish();

            // Only the helper's error flag is checked; no response content is read back.
            if (helper.isError)
            {
                isError = true;
            }
        }

        /// <summary>
        /// ゲーム結果をクラウドのDBへ保存するサンプルです。
        /// </summary>
        public IEnumerator CoSaveResultTest()
        {
            isError = false;

            GameDataJsonSample_resultdata payload = new GameDataJsonSample_resultdata();
            // These are fixed sample values. The score is also passed as the numeric argument of
            // the request, so 100 is sent alongside the JSON.
            payload.score = 100;
            payload.count = 3;

            var helper = new CYNEBEX.XrpcResponseHelperSimple();
            //ハイスコア　PCBIDを使用　接続しているユーザーに関わらず、基盤に紐づけて記録
            XrpcMethodSaveResult.Request("scoretest", "PCBID", null, 0, JsonUtility.ToJson(payload), payload.score, helper.Callback);
            yield return helper.CoWaitForXrpcFinish();

            if (helper.isError)
            {
                isError = true;
                yield break;
            }
        }
        /// <summary>
        /// ゲーム終了後のプレイログを送信する処理
        /// 処理の呼びこね方については、各作品の責任者へお問い合わせください
        /// </summary>
        /// <param name="ref_id">GFのユーザー固有ID</param>
        /// <param name="data">データクラス</param>
        public IEnumerator CoSendPlayLog(string ref_id,LocaPlayLogData data)
        {
            isError = false;
            var helper = new CYNEBEX.XrpcResponseHelperSimple();
            //XrpcMethodSaveResultを使用し、リクエストを送信する
            //第一引数　"play_log"はキー(predefに書いたキーによって変わるけど、
            //xrpc回りの設定をあまりいじってないので変えることはないはず)
            //第二引数　"REFID"はセグメント名(おそらく変わることはほとんどない)
            //第三引数　ref_idはREFIDを識別するためのもの
            //第五引数　dataをJsonに変換して格納する
            XrpcMethodSaveResult.Request("play_log", "REFID", ref_id, 0, JsonUtility.ToJson(data), data.matchingId, helper.Callback);
            // Here matchingId fills the numeric argument that the income and score calls fill with
            // an amount or a score.
            yield return helper.CoWaitForXrpcFinish();

            if (helper.isError)
            {
                isError = true;
                yield break;
            }
        }
        /// <summary>
        /// 基盤情報を定期更新するメソッド
        /// 処理の呼びこね方については、各作品の責任者へお問い合わせください
        /// </summary>
        public IEnumerator CoSendMemoryStatus(MemoryStatus data) 
        {
            isError = false;
            var helper = new CYNEBEX.XrpcResponseHelperSimple();
            // Board status is stored under the board with no player id and 0 as the numeric
            // argument. The remaining methods below follow this same shape and differ only in key
            // and payload type.
            XrpcMethodSaveResult.Request("memory_status", "PCBID", null, 0, JsonUtility.ToJson(data), 0, helper.Callback);
            yield return helper.CoWaitForXrpcFinish();

            if (helper.isError)
            {
                isError = true;
                yield break;
            }

        } 
        public IEnumerator CoSendOneGameIOCount(OneGameIOCount log)
        {
            isError = false;
            var helper = new CYNEBEX.XrpcResponseHelperSimple();
            XrpcMethodSaveResult.Request("io_count_log", "PCBID", null, 0, JsonUtility.ToJson(log), 0, helper.Callback);
            yield return helper.CoWaitForXrpcFinish();

            if (helper.isError)
            {
                isError = true;
                yield break;
            }
        }

        public IEnumerator CoSendOnlineUpdateStatus(OnlineUpdateStatus data) 
        {
            isError = false;
            var helper = new CYNEBEX.XrpcResponseHelperSimple();
            XrpcMethodSaveResult.Request("online_update_status", "PCBID", null, 0, JsonUtility.ToJson(data), 0, helper.Callback);
            yield return helper.CoWaitForXrpcFinish();

            if (helper.isError)
            {
                isError = true;
                yield break;
            }
        }

        public IEnumerator CoSendWin10ActLogStatus(Win10ActLogStatus data)
        {
            isError = false;
            var helper = new CYNEBEX.XrpcResponseHelperSimple();
            XrpcMethodSaveResult.Request("win10_actlog", "PCBID", null, 0, JsonUtility.ToJson(data), 0, helper.Callback);
            yield return helper.CoWaitForXrpcFinish();

            if (helper.isError)
            {
                isError = true;
                yield break;
            }
        }

        /// <summary>
        /// The JSON shape of the test mode record comes entirely from what JsonUtility can
        /// serialize from TestModeData.
        /// </summary>
        public IEnumerator CoSendTestModeValue(TestModeData data) 
        {
            isError = false;
            var helper = new CYNEBEX.XrpcResponseHelperSimple();
            XrpcMethodSaveResult.Request("testmode", "PCBID", null, 0, JsonUtility.ToJson(data), 0, helper.Callback);
            yield return helper.CoWaitForXrpcFinish();

            if (helper.isError)
            {
                isError = true;
                yield break;
            }
        }
        /// <summary>
        /// As with the other senders, an error is neither thrown nor retried here; the caller
        /// learns of it only through isError after the coroutine ends.
        /// </summary>
        public IEnumerator CoSendErrorLog(ErrorLog log) 
        {
            isError = false;
            var helper = new CYNEBEX.XrpcResponseHelperSimple();
            XrpcMethodSaveResult.Request("error_log", "PCBID", null, 0, JsonUtility.ToJson(log), 0, helper.Callback);
            yield return helper.CoWaitForXrpcFinish();

            if (helper.isError)
            {
                isError = true;
                yield break;
            }
        }
    }
}
