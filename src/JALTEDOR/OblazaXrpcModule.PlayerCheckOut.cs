/*
 * Checks a player out with the player checkOut call. The class derives from the non-generic
 * XrpcMethodBase, so its callback receives only the XrpcBase and cb_param and no parsed response.
 */
using System;
using System.Xml;
using CYNEBEX;
using static JALTEDOR.OblazaXrpcModuleTypes;

namespace JALTEDOR
{
    public static partial class OblazaXrpcModule
    {
		//------------------------------------------------------
        //
        // メソッド:checkOut
        //
        //------------------------------------------------------
        public class XrpcMethodPlayerCheckOut : XrpcMethodBase
        {
            /// <summary>
            /// The XRPC method used when Player Check Out
            /// </summary>
            /// <param name="ref_id"> The refId.</param>
            /// <param name="callback">結果通知用コールバック</param>
            /// <param name="cb_param">cb_param</param>
            /// <returns> void result</returns>
            public static XrpcBase Request(
								string ref_id,
                                Action<XrpcBase, object> callback = null,
                                object cb_param = null)
            {
                XmlNode node = XrpcUtil.CreateRequestNode("player", "checkOut");
                XmlDocument doc = node.OwnerDocument;
                // Sends the same two fields as check-in, ref_id first and then location_id.
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "ref_id", ref_id));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "location_id", GetLocationId()));

                var method = new XrpcMethodPlayerCheckOut();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null, 8192 * 128);
            }

            /// <summary>
            /// The override is empty: nothing is read from the reply, and the caller gets only the
            /// XrpcBase handle through the callback.
            /// </summary>
            protected override void ParseHandler(XrpcBase xrpc, object param)
            {

            }
        }
    }
}
