/*
 * Once EA3 has booted, reports the activation log status to the server. It waits until
 * Ea3GetStatus returns something other than NONE, retrying every 600 seconds, then sends the
 * current count and last generation time at once. After that it checks every 600 seconds and sends
 * again only when either value has changed. After the first send, the EA3 status is never checked
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CYNEBEX;
using KAM;
using JALTEDOR;
using System.Text;

public class Win10ActLogReport : MonoBehaviour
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
        // 電源ONが10分たつまで待つ.
        WaitForSeconds wait = new WaitForSeconds(600f);
        while (true)
        {
            int days, hours;
            var result = AvsEa3.Ea3GetStatus(out days, out hours);
            if (result == AvsTypes.EA3_STATUS.EA3_STATUS_NONE)
            {
                // ePayサーバの疎通がとれていない場合は通知しない.
                yield return wait;
                continue;
            }

            NetGameData net_game_data = new NetGameData();

            Win10ActLogStatus old_status = new Win10ActLogStatus();
            // The capacity of 32 is also passed as the buffer limit for the formatted timestamp.
            var builder = new StringBuilder(32);

            var info = new Win10ActLog.ACTIVATION_INFO();
            Win10ActLog.GetLastActLog(ref info);
            old_status.count = info.count;
            old_status.lastGenerateTime = info.lastGenerateTime;
            Win10ActLog.GetTimestampString(info.lastGenerateTime, builder, builder.Capacity);
            old_status.lastGenerateTimeStr = builder.ToString();
            yield return net_game_data.CoSendWin10ActLogStatus(old_status);

            while(true)
            {
                yield return wait;

                Win10ActLog.GetLastActLog(ref info);
                // If both the count and the time are unchanged, there is nothing to send, and the
                // loop waits another interval.
                if(info.count == old_status.count && info.lastGenerateTime == old_status.lastGenerateTime)
                {
                    continue;
                }

                old_status.count = info.count;
                old_status.lastGenerateTime = info.lastGenerateTime;
                builder.Clear();
                Win10ActLog.GetTimestampString(info.lastGenerateTime, builder, builder.Capacity);
                old_status.lastGenerateTimeStr = builder.ToString();
                yield return net_game_data.CoSendWin10ActLogStatus(old_status);
            }
        }
    }
}
