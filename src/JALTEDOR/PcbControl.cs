/*
 * Fetches PCB boot parameters through an XRPC request and caches them in static properties shared
 * by the whole program. CoBoot is a coroutine; the status field makes later calls skip the request
 * after a success, while a failure resets it so the next call retries.
 */
using System;
using CYNEBEX;

namespace JALTEDOR
{
public static class PcbControl
{
    public static long boot_id { get; private set; } = 0; // PCBの起動ID
    public static string mode { get; private set; } = ""; // PCBのサーバーコンフィグのmode(main or evaluation)
    public static DateTime timestamp { get; private set; } = DateTime.MinValue; // PCBの起動時刻
    public static bool timestamp_adjust { get; private set; } = false; // timestampの調整状態（0:調整なし 1:調整済み）

    private enum Status {
        None, // 未実行
        Running, // 初回ログイン中
        Finish, // 初回ログイン完了
    }
    private static Status status = Status.None;

    // XRPCパラメータ取得
    public static System.Collections.IEnumerator CoBoot(Action<bool> callback)
    {
        var isError = false;

        // 取得完了済みならここまで
        if (status != Status.Finish) {
            status = Status.Running;

            // リクエスト
            var resp = new XrpcResponseHelper<OblazaXrpcModuleTypes.PcbParameter>();
                OblazaXrpcModule.XrpcMethodPcbBoot.Request(resp.Callback);
            yield return resp.CoWaitForXrpcFinish();

            if (!resp.isError)
            {
                // 値を設定
                boot_id = resp.result.boot_id;
                mode = resp.result.mode;
                timestamp = resp.result.timestamp;
                timestamp_adjust = resp.result.timestamp_adjust;
            }

            // ステータス設定
            isError = resp.isError;
            // Failure sets the status back to None, so the fields keep their earlier values and
            // the next call sends the request again.
            status = isError ? Status.None : Status.Finish;
        }

        // コールバック呼び出し
        if (callback.IsSafeDelegate())
        {
            try
            {
                // The callback receives true on error; when boot already finished, it gets false
                // without a new request. Exceptions it throws are logged and not rethrown.
                callback(isError);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }
}
}
