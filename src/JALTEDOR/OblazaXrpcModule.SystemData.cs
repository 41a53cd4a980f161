/*
 * Reads and writes system-level JSON records. XrpcMethodGetSystemData sends the system dataLoad
 * call with optional id, sysdatatype and slotid filters and turns each sdata/json node into a
 * SystemJsonData, including start, end and target times. XrpcMethodSetSystemData sends the system
 * dataSave call with exactly one sdata/json record and parses nothing back. Both send location_id
 * first.
 */
using System;
using System.Xml;
using CYNEBEX;
using System.Collections.Generic;
using static JALTEDOR.OblazaXrpcModuleTypes;

namespace JALTEDOR
{
    public static partial class OblazaXrpcModule
    {
        //------------------------------------------------------
        //
        // メソッド:システムデータ取得
        //
        //------------------------------------------------------
        public class XrpcMethodGetSystemData : XrpcMethodBase<SystemDataResponse>
        {
            public static XrpcBase Request(
								string sysdatatype,
								string id,
								string slotid,
                                Action<XrpcBase, SystemDataResponse, object> callback = null,
                                object cb_param = null)
			{
                XmlNode node = XrpcUtil.CreateRequestNode("system", "dataLoad");
                XmlDocument doc = node.OwnerDocument;
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "location_id", GetLocationId()));
					// Only null leaves a filter out; unlike the user-data load, an empty string is
					// still sent as an empty element.
					if (id != null) {
						node.AppendChild(XmlPropUtil.CreateNodeString(doc, "id", id));
					}
					if (sysdatatype != null) {
						node.AppendChild(XmlPropUtil.CreateNodeString(doc, "sysdatatype", sysdatatype));
					}
					if (slotid != null) {
						node.AppendChild(XmlPropUtil.CreateNodeString(doc, "slotid", slotid));
					}

                var method = new XrpcMethodGetSystemData();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null,8192 * 512);
			}

            protected override SystemDataResponse ParseHandler(XrpcBase xrpc, object param)
            {
                SystemDataResponse result = new SystemDataResponse();
	            // json_data is created here, so a reply without sdata/json nodes yields an empty
	            // list.
	            result.json_data = new List<JALTEDOR.OblazaXrpcModuleTypes.SystemJsonData>();
                XmlNode node = xrpc.GetResponseXmlNode();
                foreach (XmlNode jsonNode in node.SelectNodes("sdata/json"))
                {
                    OblazaXrpcModuleTypes.SystemJsonData data = new OblazaXrpcModuleTypes.SystemJsonData();
                    // sysdataid, updatetime and the three time fields are read as 64-bit; data_ev
                    // and version as 32-bit.
                    data.sysdataid = XmlPropUtil.ReadNodeS64(jsonNode, "sysdataid");
                    data.sysdatatype = XmlPropUtil.ReadNodeString(jsonNode, "sysdatatype");
                    data.id = XmlPropUtil.ReadNodeString(jsonNode, "id");
                    data.slotid = XmlPropUtil.ReadNodeString(jsonNode, "slotid");
                    data.jsondata = XmlPropUtil.ReadNodeString(jsonNode, "jsondata");
                    data.data_ev = XmlPropUtil.ReadNodeS32(jsonNode, "data_ev");
                    data.updatetime = XmlPropUtil.ReadNodeS64(jsonNode, "updatetime");
                    data.version = XmlPropUtil.ReadNodeS32(jsonNode, "version");
                    //GameSchedeを取るには
                    data.starttime = XmlPropUtil.ReadNodeS64(jsonNode, "starttime");
                    // The endtime element is stored in stoptime; the wire name and field name
                    // differ.
                    data.stoptime = XmlPropUtil.ReadNodeS64(jsonNode, "endtime");
		            data.targettime = XmlPropUtil.ReadNodeS64(jsonNode, "targettime");
                    result.json_data.Add(data);
                }
                return result;
            }


        }
        //------------------------------------------------------
        //
        // メソッド:システムデータ保存
        //
        //------------------------------------------------------
        public class XrpcMethodSetSystemData : XrpcMethodBase
        {
            /// <summary>
            /// Every field is appended unconditionally, with no null checks, so each call writes
            /// exactly one record.
            /// </summary>
            public static XrpcBase Request(
								string sysdatatype,
								string id,
								string slotid,
								int version,
								string jsondata,
								int data_ev,

                                Action<XrpcBase, object> callback = null,
                                object cb_param = null)
			{
                XmlNode node = XrpcUtil.CreateRequestNode("system", "dataSave");
                XmlDocument doc = node.OwnerDocument;
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "location_id", GetLocationId()));

                XmlNode sdata = node.AppendChild(doc.CreateElement( "sdata"));

                XmlNode json = sdata.AppendChild(doc.CreateElement( "json"));

				json.AppendChild(XmlPropUtil.CreateNodeString(doc, "sysdatatype", sysdatatype));
				json.AppendChild(XmlPropUtil.CreateNodeString(doc, "id", id));
				json.AppendChild(XmlPropUtil.CreateNodeString(doc, "slotid", slotid));
				json.AppendChild(XmlPropUtil.CreateNodeString(doc, "jsondata", jsondata));
				json.AppendChild(XmlPropUtil.CreateNodeS32(doc, "data_ev", data_ev));
				json.AppendChild(XmlPropUtil.CreateNodeS32(doc, "version", version));

                var method = new XrpcMethodSetSystemData();
                method.SetCallback(callback, cb_param);
                // This call passes 8192 * 128, while the load above passes 8192 * 512.
                return method.ExecRequest(node, null,8192 * 128 );
			}
			
			/// <summary>
			/// The override is empty; nothing is read from the reply.
			/// </summary>
			protected override void ParseHandler(XrpcBase xrpc, object param)
			{
				
			}

        }
    }
}
