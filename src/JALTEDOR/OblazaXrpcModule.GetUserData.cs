/*
 * Loads a player's stored data with the player dataLoad call, optionally narrowed by datatype and
 * slot id, and parses the reply into three collections: JSON records under pdata/json, entry
 * records under entries/entry, and gacha receipts. Request appends each filter only when it is
 * non-empty. ParseHandler adds to json_data, entry_TALBETOR_data and receipt_data without creating
 * them, so it depends on UserDataResponse supplying those lists.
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
        // メソッド:ユーザデータ取得
        //
        //------------------------------------------------------
        public class XrpcMethodGetUserData : XrpcMethodBase<UserDataResponse>
        {
            /// <summary>
            /// 
            /// </summary>
            /// <param name="ref_id">RefID</param>
            /// <param name="callback">結果通知用コールバック</param>
            /// <param name="cb_param">cb_param</param>
            public static XrpcBase Request(
								string ref_id,
								string datatype,
								string slotid,
                                Action<XrpcBase, UserDataResponse, object> callback = null,
                                object cb_param = null)
			{
                XmlNode node = XrpcUtil.CreateRequestNode("player", "dataLoad");
                XmlDocument doc = node.OwnerDocument;
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "ref_id", ref_id));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "location_id", GetLocationId()));
					// A null or empty datatype leaves the element out entirely, so "" and null are
					// sent the same way.
					if (datatype != null && !datatype.Equals("")) {
						node.AppendChild(XmlPropUtil.CreateNodeString(doc, "datatype", datatype));
					}
					// The same rule applies to slotid; with both filters omitted the request
					// carries only ref_id and location_id.
					if (slotid != null && !slotid.Equals("")) {
						node.AppendChild(XmlPropUtil.CreateNodeString(doc, "slotid", slotid));
					}

                var method = new XrpcMethodGetUserData();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null,8192 * 512);
            }

            protected override UserDataResponse ParseHandler(XrpcBase xrpc,object param)
            {
                UserDataResponse result = new UserDataResponse();

                XmlNode node = xrpc.GetResponseXmlNode();

                //pdata
                foreach (XmlNode jsonNode in node.SelectNodes("pdata/json"))
                {
                    // One UserJsonData is built per pdata/json node; dataid and updatetime are
                    // read as 64-bit, data_ev and version as 32-bit.
                    UserJsonData data = new UserJsonData();
                    data.dataid = XmlPropUtil.ReadNodeS64(jsonNode, "dataid");
                    data.datatype = XmlPropUtil.ReadNodeString(jsonNode, "datatype");
                    data.slotid = XmlPropUtil.ReadNodeString(jsonNode, "slotid");
                    data.jsondata = XmlPropUtil.ReadNodeString(jsonNode, "jsondata");
                    data.data_ev = XmlPropUtil.ReadNodeS32(jsonNode, "data_ev");
                    data.updatetime = XmlPropUtil.ReadNodeS64(jsonNode, "updatetime");
                    data.version = XmlPropUtil.ReadNodeS32(jsonNode, "version");
                    result.json_data.Add(data);
                }
                //entries
                foreach (XmlNode entryNode in node.SelectNodes("entries/entry"))
                {
					// Each entry element becomes one UserTALBETOREntryData, read with the same
					// field names the server sends.
					UserTALBETOREntryData kacentrydata = new UserTALBETOREntryData();
					kacentrydata.entrytype = XmlPropUtil.ReadNodeString(entryNode, "entrytype");
					kacentrydata.entryid = XmlPropUtil.ReadNodeString(entryNode, "entryid");
					kacentrydata.area = XmlPropUtil.ReadNodeString(entryNode, "area");
					kacentrydata.region = XmlPropUtil.ReadNodeString(entryNode, "region");
					// block_no is the only 32-bit integer in an entry and entry_date the only
					// 64-bit one; all other fields are strings.
					kacentrydata.block_no = XmlPropUtil.ReadNodeS32(entryNode, "block_no");
					kacentrydata.model = XmlPropUtil.ReadNodeString(entryNode, "model");
					kacentrydata.model_list = XmlPropUtil.ReadNodeString(entryNode, "model_list");
					kacentrydata.entry_date = XmlPropUtil.ReadNodeS64(entryNode, "entry_date");
					kacentrydata.generic = XmlPropUtil.ReadNodeString(entryNode, "generic");
					result.entry_TALBETOR_data.Add(kacentrydata);
				}
				//gacha
				foreach (XmlNode gachaNode in node.SelectNodes("gacha"))
				{
					// Receipts are read with the same fields as the DrawChaseGacha parser, from
					// gacha children of the reply root, and stored in receipt_data.
					UserReceiptData receipt = new UserReceiptData();
					receipt.baseid = XmlPropUtil.ReadNodeString(gachaNode, "baseid");
					receipt.ghid = XmlPropUtil.ReadNodeS64(gachaNode, "ghid");
					receipt.gachatype = XmlPropUtil.ReadNodeString(gachaNode, "gachatype");
					receipt.outtime = XmlPropUtil.ReadNodeS64(gachaNode, "outtime");
					receipt.quantity = XmlPropUtil.ReadNodeS32(gachaNode, "quantity");
					receipt.note = XmlPropUtil.ReadNodeString(gachaNode, "note");
					receipt.gachaid = XmlPropUtil.ReadNodeString(gachaNode, "gachaid");
					result.receipt_data.Add(receipt);
				}
				
                return result;
            }

        }
    }
}
