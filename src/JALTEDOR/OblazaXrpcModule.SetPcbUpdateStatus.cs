/*
 * Reports update status with the system setPcbUpdateStatus call, sending is_exist, is_finish and
 * progress as integers, and reads nothing from the reply.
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
        // メソッド:アップデートステータス設定
        //
        //
        //------------------------------------------------------
        public class XrpcMethodSetPcbUpdateStatus:XrpcMethodBase
        {
            /// <summary>
            /// PCB更新ステータスを登録
            /// </summary>
            /// <param name="is_exist">更新ファイルありかどうか</param>
            /// <param name="is_finish">更新ファイル完了したかどーか</param>
            /// <param name="progress">更新ファイルダウンロード率0～100％</param>
            /// <param name="callback">結果通知用コールバック</param>
            /// <param name="cb_param">cb_param</param>
            public static XrpcBase Request(
                                int is_exist,
                                int is_finish,
                                int progress,
                                Action<XrpcBase,object> callback = null, 
                                object cb_param = null)
            {
                // Unlike most calls, this sends no location_id.
                XmlNode node = XrpcUtil.CreateRequestNode("system", "setPcbUpdateStatus");
                XmlDocument doc = node.OwnerDocument;
                
                // The flags go as signed 32-bit values rather than boolean nodes, and nothing
                // checks their range, so a progress outside 0 to 100 is sent as given.
                node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "is_exist", is_exist));
                node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "is_finish", is_finish));
                node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "progress", progress));
                

                var method = new XrpcMethodSetPcbUpdateStatus();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null,8192 * 128 );
            }

            /// <summary>
            /// The override is empty; the callback receives only the XrpcBase.
            /// </summary>
            protected override void ParseHandler(XrpcBase xrpc, object param)
            {
            }

        }
    }
}
