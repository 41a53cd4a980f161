/*
 * Uploads one result record with the game saveResult call: the location id, ref_id when id names
 * it, and a gdata/json node holding resulttype, id, the raw jsondata string, data_ev and version.
 * The class is non-generic and parses nothing from the reply.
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
        // メソッド:結果情報アップロード
        //
        //
        //------------------------------------------------------
        public class XrpcMethodSaveResult:XrpcMethodBase
        {
            /// <summary>
            /// ぶっちゃけコレは生データを送る
            /// 
            /// </summary>
            /// <param name="ref_id"> The refId.</param>
            /// <param name="callback">結果通知用コールバック</param>
            /// <param name="cb_param">cb_param</param>
            public static XrpcBase Request(
									string resulttype,
									string id,
									string ref_id,
									int version,
									string jsondata,
									int data_ev,
                                Action<XrpcBase,object> callback = null, 
                                object cb_param = null)
            {
                XmlNode node = XrpcUtil.CreateRequestNode("game", "saveResult");
                XmlDocument doc = node.OwnerDocument;
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "location_id", GetLocationId()));
                // ref_id goes only when id equals "REFID" after ToUpper, so "refid" or "RefId"
                // also qualify; a null id throws here before anything is sent.
                if(id.ToUpper().Equals("REFID"))
                {
					node.AppendChild(XmlPropUtil.CreateNodeString(doc, "ref_id", ref_id));
				}
                XmlNode gdata = node.AppendChild(doc.CreateElement( "gdata"));

                XmlNode json = gdata.AppendChild(doc.CreateElement( "json"));

				// jsondata goes as one string node, unparsed; version is written after data_ev.
				json.AppendChild(XmlPropUtil.CreateNodeString(doc, "resulttype", resulttype));
				json.AppendChild(XmlPropUtil.CreateNodeString(doc, "id", id));
				json.AppendChild(XmlPropUtil.CreateNodeString(doc, "jsondata", jsondata));
				json.AppendChild(XmlPropUtil.CreateNodeS32(doc, "data_ev", data_ev));
				json.AppendChild(XmlPropUtil.CreateNodeS32(doc, "version", version));

                // Each call gets its own instance holding this request's callback.
                var method = new XrpcMethodSaveResult();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null,8192 * 128 );
            }

            protected override void ParseHandler(XrpcBase xrpc, object param)
            {

            }

        }
    }
}
