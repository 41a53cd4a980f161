/*
 * Sends a player drawChaseGacha request carrying the location id, player reference, gacha id, play
 * count and received flag, then turns every gacha element of the reply into a UserReceiptData.
 * Request builds the XML node and hands it to a new method instance together with the caller's
 * callback. ParseHandler overrides the XrpcMethodBase<UserReceiptResponse> hook and builds that
 * response type from the reply node.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using CYNEBEX;
using static JALTEDOR.OblazaXrpcModuleTypes;

namespace JALTEDOR
{
    public static partial class OblazaXrpcModule
    {
        //------------------------------------------------------
        //
        // メソッド:ガチャを回す
        //
        //------------------------------------------------------
        public class XrpcMethodDrawChaseGacha:XrpcMethodBase<UserReceiptResponse>
        {
            /// <summary>
            /// 
            /// </summary>
            /// <param name="ref_id">RefID</param>
            /// <param name="gachaid">ガチャのユニークなID。入場ID</param>
            /// <param name="nren">連続プレイ回数</param>
            /// <param name="received">何かを受け取ったかどうか</param>
            /// <param name="callback">結果通知用コールバック</param>
            /// <param name="cb_param">cb_param</param>
            public static XrpcBase Request(
								string ref_id,
                                string gachaid,
                                int nren,
                                bool received,
                                Action<XrpcBase, UserReceiptResponse, object> callback = null,
                                object cb_param = null)
            {
                // The player/drawChaseGacha pair matches an entry in the player module list that
                // AddModule registers.
                XmlNode node = XrpcUtil.CreateRequestNode("player", "drawChaseGacha");
                XmlDocument doc = node.OwnerDocument;
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "location_id", GetLocationId()));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "ref_id", ref_id));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "gachaid", gachaid));
                // nren goes as a signed 32-bit node and received as a boolean node, not as
                // strings.
                node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "nren", nren));
                node.AppendChild(XmlPropUtil.CreateNodeBoolean(doc, "received", received));

                // Each call gets its own instance, so the callback and cb_param set next belong to
                // this request alone.
                var method = new XrpcMethodDrawChaseGacha();
                method.SetCallback(callback, cb_param);
                // The returned XrpcBase is the handle for this request; the parsed result arrives
                // through the callback.
                return method.ExecRequest(node, null,8192 * 512);
            }

            protected override UserReceiptResponse ParseHandler(XrpcBase xrpc, object param)
            {
                UserReceiptResponse result = new UserReceiptResponse();

                XmlNode node = xrpc.GetResponseXmlNode();
                //save the gacha per pick
                result.gacha_data = new List<UserReceiptData>();
                // SelectNodes("gacha") matches only direct children of the reply node; receipts
                // are added in document order.
                foreach (XmlNode gachaitemNode in node.SelectNodes("gacha"))
                {
                    UserReceiptData recipt = new UserReceiptData();
                    recipt.baseid = XmlPropUtil.ReadNodeString(gachaitemNode, "baseid");
                    // ghid and outtime are read as 64-bit values, and quantity as 32-bit.
                    recipt.ghid = XmlPropUtil.ReadNodeS64(gachaitemNode, "ghid");
                    recipt.gachatype = XmlPropUtil.ReadNodeString(gachaitemNode, "gachatype");
                    recipt.gachaid = XmlPropUtil.ReadNodeString(gachaitemNode, "gachaid");
                    recipt.outtime = XmlPropUtil.ReadNodeS64(gachaitemNode, "outtime");
                    recipt.note = XmlPropUtil.ReadNodeString(gachaitemNode, "note");
                    recipt.quantity = XmlPropUtil.ReadNodeS32(gachaitemNode, "quantity");
                    result.gacha_data.Add(recipt);
                }
                return result;
            }
        }
    }
}
