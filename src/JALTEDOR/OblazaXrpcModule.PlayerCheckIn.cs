/*
 * Checks a player in with the player checkIn call, sending the player reference and location id,
 * and reads back only whether the player was already logged in.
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
        // メソッド:checkIn
        //
        //------------------------------------------------------
        public class XrpcMethodPlayerCheckIn : XrpcMethodBase<PlayerCheckInResponse>
        {
            /// <summary>
            /// The XRPC method used when Player Check In
            /// </summary>
            /// <param name="ref_id"> The refId.</param>
            /// <param name="callback">結果通知用コールバック</param>
            /// <param name="cb_param">cb_param</param>
            /// <returns> The checkIn result</returns>
            public static XrpcBase Request(
								string ref_id,
                                Action<XrpcBase, PlayerCheckInResponse, object> callback = null,
                                object cb_param = null )
            {
                XmlNode node = XrpcUtil.CreateRequestNode("player", "checkIn");
                XmlDocument doc = node.OwnerDocument;
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "ref_id", ref_id));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "location_id", GetLocationId()));

                var method = new XrpcMethodPlayerCheckIn();
                method.SetCallback(callback, cb_param);
                // 8192 * 128 (1,048,576) is passed here, a quarter of the 8192 * 512 that the
                // data-loading calls pass.
                return method.ExecRequest(node, null,8192 * 128);
            }

            protected override PlayerCheckInResponse ParseHandler(XrpcBase xrpc, object param)
            {
                var result = new PlayerCheckInResponse();

                XmlNode node = xrpc.GetResponseXmlNode();
                // Only is_login_already is read, as a boolean from the reply root; everything else
                // in the reply is ignored.
                result.is_login_already = XmlPropUtil.ReadNodeBoolean(node, "is_login_already");

                return result;
            }
        }
    }
}
