/*
 * Reports automatic online update progress, and only when booted through EA3. A coroutine polls
 * the EA3 status every 30 seconds until online mode, then polls the package status. It raises a
 * report when the download finishes or the update becomes ready, and sends the status whenever it
 * changes, or every 300 seconds while downloading. It stops after the ready state has been sent.
 */
using System.Collections;
using UnityEngine;

using JALTEDOR;
using CYNEBEX;
using static CYNEBEX.AvsTypes;

/* ------------------------------------------------------------------- */
/**
 * @brief オンライン経由の自動アップデートの状況を報告する
 */
public class OnlineUpdateReport : MonoBehaviour
{
    void Start()
    {
        if (CynebexInstance.isEa3Boot)
        {
            StartCoroutine(CoMain());
        }
    }

    IEnumerator CoMain()
    {
        // One WaitForSeconds instance is reused by both polling loops.
        var wait = new WaitForSeconds(30);

        while (true)
        {
            int isBoot;
            int isBootDone;
            EA3_STATUS ea3Status = AvsEa3.Ea3GetStatus.Invoke(out isBoot, out isBootDone);

            if (ea3Status == EA3_STATUS.ONLINE_MODE)
            {
                break;
            }

            yield return wait;
        }

        var ous = new OnlineUpdateStatus();
        var ousPrev = new OnlineUpdateStatus();

        var netGameData = new NetGameData();

        float downloadTimestamp = 0.0f;
        
        // The newly constructed status is sent once before the first poll.
        yield return netGameData.CoSendOnlineUpdateStatus(ous);

        //状態2は更新完了
        while (ousPrev.status != 2)
        {
            GetStatus(ref ous);

            //ダウンロード完了を報告する
            if (!ousPrev.IsDownloadFinsh() && ous.IsDownloadFinsh())
            {
                AcPosev.Report(AcPosevType.UpdateDownloaded);
            }

            //更新準備完了を報告する
            if (!ousPrev.IsUpdateReady() && ous.IsUpdateReady())
            {
                AcPosev.Report(AcPosevType.UpdateReady);
            }

            //状態が変化した時に送出を行う
            if (ousPrev.status != ous.status)
            {
                yield return netGameData.CoSendOnlineUpdateStatus(ous);
                
                // Restarting the timer on each change makes the 300-second resend count from the
                // last send.
                downloadTimestamp = Time.time;
            }
            //DOWNLOAD(状態1)の間は一定周期で送出を行う
            else if (ousPrev.status == 1)
            {
                if (Time.time - downloadTimestamp > 300.0f)
                {
                    yield return netGameData.CoSendOnlineUpdateStatus(ous);

                    downloadTimestamp = Time.time;
                }
            }

            // ousPrev is updated only after the checks above, so each pass compares against the
            // previous poll; once status 2 has been sent and copied here, the loop condition ends
            // the coroutine.
            ousPrev.status = ous.status;
            ousPrev.progress = ous.progress;

            yield return wait;
        }
    }

    /* ----------------------------------------------------------------*/
    /**
 * @brief オンラインアップデートの状況取得
 */
    void GetStatus(ref OnlineUpdateStatus ous)
    {
        int isDownloading;
        int isReady;
        int progress;

        AvsPackage.AvsPackageGetStatus.Invoke(out isDownloading, out isReady, out progress);

        // Ready outranks downloading and fixes progress at 1000; with neither flag set, status and
        // progress fall back to 0.
        if (isReady != 0)
        {
            ous.status = 2;
            ous.progress = 1000;

            return;
        }

        if (isDownloading != 0)
        {
            ous.status = 1;
            ous.progress = progress;

            return;
        }

        ous.status = 0;
        ous.progress = 0;
    }
}
