/*
 * Saves player data with the player dataSave call. Request sends the location id, ref_id and
 * reset_seq, one pdata/json node per UserJsonDataSave, and the request's ReceivedRecipts string
 * under gachaitem. The class is non-generic and parses nothing from the reply.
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
        // メソッド:ユーザデータ保存
        //
        //------------------------------------------------------
        public class XrpcMethodSetUserData : XrpcMethodBase
        {
            /// <summary>
            /// Userのデータを保存するXRPC処理
            /// 
            /// このXRPCの処理はクラウドのsequenceをリセットすると、
            /// updatetimeが全データ更新されてしまうため、
            /// 使い方に注意が必要となります。
            /// </summary>
            /// <param name="ref_id">RefID</param>
            /// <param name="reset_seq">シーケンスカウンタをリセットするかどうか</param>
            /// <param name="userJsonDataSaveRequest">アップロードするデータ</param>
            /// <param name="callback">結果通知用コールバック</param>
            /// <param name="cb_param">cb_param</param>
            public static XrpcBase Request(
								string ref_id,
                                // falseにすると、シーケンスリセットは行わずに差分のみ取得できる。
                                bool reset_seq,

								UserJsonDataSaveRequest userJsonDataSaveRequest,
                                Action<XrpcBase, object> callback = null,
                                object cb_param = null)
            {
                XmlNode node = XrpcUtil.CreateRequestNode("player", "dataSave");
                XmlDocument doc = node.OwnerDocument;
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "location_id", GetLocationId()));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "ref_id", ref_id));
                // reset_seq goes as a boolean node; per the summary above, true also touches
                // updatetime on every stored record.
                node.AppendChild(XmlPropUtil.CreateNodeBoolean(doc, "reset_seq", reset_seq));

                XmlNode pdataNode = node.AppendChild(doc.CreateElement("pdata"));
                // userJsonDataSaveRequest and its savedata must be non-null; an empty savedata
                // sends an empty pdata element.
                foreach (UserJsonDataSave savedata in userJsonDataSaveRequest.savedata) {
                    XmlNode saveNode = pdataNode.AppendChild(doc.CreateElement("json"));
                    saveNode.AppendChild(XmlPropUtil.CreateNodeString(doc,"datatype",savedata.datatype));
                    saveNode.AppendChild(XmlPropUtil.CreateNodeString(doc,"slotid",savedata.slotid));
                    saveNode.AppendChild(XmlPropUtil.CreateNodeString(doc,"jsondata",savedata.jsondata));
                    // data_ev and version go as 32-bit nodes after the three string fields.
                    saveNode.AppendChild(XmlPropUtil.CreateNodeS32(doc, "data_ev", savedata.data_ev));
                    saveNode.AppendChild(XmlPropUtil.CreateNodeS32(doc, "version", savedata.version));
                }

                // ReceivedRecipts is sent as a single string under gachaitem, after pdata, not as
                // one element per receipt.
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "gachaitem", userJsonDataSaveRequest.ReceivedRecipts));

                var method = new XrpcMethodSetUserData();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null,8192 * 128 );
			}
			
			/// <summary>
			/// The override is empty, so the reply is not read.
			/// </summary>
			protected override void ParseHandler(XrpcBase xrpc, object param)
			{
				
			}

        }
    }
}
