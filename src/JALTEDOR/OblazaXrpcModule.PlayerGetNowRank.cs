/*
 * Sends a ranking id, score and player reference to the player getNowRank call and reads
 * ranking_id, score and nowrank back from the reply.
 */
using System;
using System.Xml;
using CYNEBEX;
using static JALTEDOR.OblazaXrpcModuleTypes;

namespace JALTEDOR
{
    public static partial class OblazaXrpcModule
    {
        public class XrpcMethodPlayerGetNowRank : XrpcMethodBase<GetNowRankResponse>
        {
            public static XrpcBase Request(
                string ref_id,
                string ranking_id,
                int score,
                Action<XrpcBase, GetNowRankResponse, object> callback = null,
                object cb_param = null)
            {
                XmlNode node = XrpcUtil.CreateRequestNode("player", "getNowRank");
                XmlDocument doc = node.OwnerDocument;
                //ここから　ロケーションID追加
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "location_id", GetLocationId()));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "ranking_id", ranking_id));
                // score goes as a signed 32-bit node; ref_id is appended last.
                node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "score", score));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "ref_id", ref_id));

                var method = new XrpcMethodPlayerGetNowRank();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null,8192 * 128 );
            }

            protected override GetNowRankResponse ParseHandler(XrpcBase xrpc, object param)
            {
                var result = new GetNowRankResponse();

                XmlNode node = xrpc.GetResponseXmlNode();
                // ranking_id and score are read back from the reply root alongside nowrank, as the
                // server returns them.
                result.ranking_id = XmlPropUtil.ReadNodeString(node, "ranking_id");
                result.score = XmlPropUtil.ReadNodeS32(node, "score");
                result.nowrank = XmlPropUtil.ReadNodeS32(node, "nowrank");
                return result;
            }
        }
    }
}
