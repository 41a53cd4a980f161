/*
 * Fetches the gacha schedule with the system getGachaSchedule call and turns each schedule element
 * into a SystemGachaScheduleData with its id, type, start and end times, omake rate and omakeitem
 * base ids. Request sends the bare request node with no parameters, and ParseHandler builds the
 * list from the reply.
 */
using System;
using CYNEBEX;
using System.Xml;
using static JALTEDOR.OblazaXrpcModuleTypes;

namespace JALTEDOR
{
    public static partial class OblazaXrpcModule
    {

        //------------------------------------------------------
        //
        // メソッド:ガチャ スケジュール取得
        // 
        //------------------------------------------------------
        public class XrpcMethodGetGachaSchedule : XrpcMethodBase<SystemGachaScheduleResponse>
        {
            /// <summary>
            /// ガチャ スケジュール取得
            /// </summary>
            /// <param name="callback">結果通知用コールバック</param>
            /// <param name="cb_param">cb_param</param>
            public static XrpcBase Request(
                                Action<XrpcBase, SystemGachaScheduleResponse, object> callback = null,
                                object cb_param = null)
            {
                // Unlike most requests in this module, nothing is appended here, not even
                // location_id.
                XmlNode node = XrpcUtil.CreateRequestNode("system", "getGachaSchedule");
                XmlDocument doc = node.OwnerDocument;
                var method = new XrpcMethodGetGachaSchedule();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null,8192 * 512);
            }

            protected override SystemGachaScheduleResponse ParseHandler(XrpcBase xrpc, object param)
            {
                JALTEDOR.OblazaXrpcModuleTypes.SystemGachaScheduleResponse result = new SystemGachaScheduleResponse();

                XmlNode node = xrpc.GetResponseXmlNode();
                // The list is always created, so a reply without schedule elements gives an empty
                // list.
                result.gacha_schedule = new System.Collections.Generic.List<SystemGachaScheduleData>();

                foreach (XmlNode gacha_node in node.SelectNodes("schedule"))
                {
                    JALTEDOR.OblazaXrpcModuleTypes.SystemGachaScheduleData item = new JALTEDOR.OblazaXrpcModuleTypes.SystemGachaScheduleData();
                    item.gachaid = XmlPropUtil.ReadNodeString(gacha_node, "gachaid");
                    item.gachatype = XmlPropUtil.ReadNodeString(gacha_node, "gachatype");
                    item.starttime = XmlPropUtil.ReadNodeS64(gacha_node, "starttime");
                    item.endtime = XmlPropUtil.ReadNodeS64(gacha_node, "endtime");
                    // omake arrives as an integer and is scaled by 0.01, so a sent value of 25
                    // becomes 0.25 and 100 becomes 1.0.
                    item.omake = 0.01 * (double)XmlPropUtil.ReadNodeS32(gacha_node, "omake");
                    item.omake_item = new System.Collections.Generic.List<string>();
                    // Each omakeitem child adds its baseid string in order; a schedule with no
                    // omakeitem children keeps an empty list.
                    foreach (XmlNode omakeitem_node in gacha_node.SelectNodes("omakeitem"))
                    {
                        item.omake_item.Add(XmlPropUtil.ReadNodeString(omakeitem_node, "baseid"));
                    }
                    result.gacha_schedule.Add(item);
                }
                return result;
            }

        }


    }
}
