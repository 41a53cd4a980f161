/*
 * Reports content download progress with the system reportAssetDownloadProgress call. Each
 * ReportItem in the caller's list becomes one element node under asset_download_progress, carrying
 * the current and next revision and ready/total counts. The class is non-generic and its parser is
 * empty, so the callback receives no parsed data.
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
        // メソッド：データロード進捗報告
        //
        //------------------------------------------------------
        public class XrpcMethodReportAssetDownloadProgress : XrpcMethodBase
        {
            /// <summary>
            /// Each item pairs a contents_id with two progress snapshots; Request dereferences
            /// current and next, so both must be non-null.
            /// </summary>
            public class ReportItem { 
                public string contents_id;
                public Progress current;
                public Progress next;
                public class Progress { 
                    public long  revision;
                    public Int32 cnt_ready;
                    public Int32 cnt_total;
                }
            };


            public static XrpcBase Request(
                List<ReportItem> list,
                Action<XrpcBase,object> callback = null, 
                object cb_param = null)
            {
                XmlNode node = XrpcUtil.CreateRequestNode("system", "reportAssetDownloadProgress");
                XmlDocument doc = node.OwnerDocument;
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "location_id", GetLocationId()));
                XmlNode root = node.AppendChild(doc.CreateElement("asset_download_progress"));
                // list must be non-null; an empty list sends an empty asset_download_progress
                // element.
                foreach (var item in list) {
                    XmlNode unit = root.AppendChild(doc.CreateElement("element"));
                    unit.AppendChild(XmlPropUtil.CreateNodeString(doc,"contents_id",item.contents_id));
                    // The current snapshot uses the plain names and the next snapshot the _next
                    // suffix; revision is sent as 64-bit and the counts as 32-bit.
                    unit.AppendChild(XmlPropUtil.CreateNodeS64(doc,"revision",item.current.revision));
                    unit.AppendChild(XmlPropUtil.CreateNodeS32(doc,"cnt_ready",item.current.cnt_ready));
                    unit.AppendChild(XmlPropUtil.CreateNodeS32(doc,"cnt_total",item.current.cnt_total));
                    unit.AppendChild(XmlPropUtil.CreateNodeS64(doc,"revision_next",item.next.revision));
                    unit.AppendChild(XmlPropUtil.CreateNodeS32(doc,"cnt_ready_next",item.next.cnt_ready));
                    unit.AppendChild(XmlPropUtil.CreateNodeS32(doc,"cnt_total_next",item.next.cnt_total));
                }

                var method = new XrpcMethodReportAssetDownloadProgress();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null,8192 * 128 );
            }

            /// <summary>
            /// The override is empty, so nothing is read from the reply.
            /// </summary>
            protected override void ParseHandler(XrpcBase xrpc, object param)
            {
            }

        }

    }
}
