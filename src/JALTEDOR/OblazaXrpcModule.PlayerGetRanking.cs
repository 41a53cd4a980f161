/*
 * Fetches one ranking table with the player getRanking call and turns each rank element into a
 * SystemPlayerScore. Request sends only the location id and ranking id. ParseHandler numbers the
 * entries itself, by their position in the reply, instead of reading a rank value.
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
        public class XrpcMethodPlayerGetRanking : XrpcMethodBase<GetRankingResponse>
        {
            /// <summary>
            /// 
            /// </summary>
            /// <param name="ranking_id">ランキングID</param>
            /// <param name="callback">結果通知用コールバック</param>
            /// <param name="cb_param">cb_param</param>
            public static XrpcBase Request(
                                string ranking_id,
                                Action<XrpcBase, GetRankingResponse, object> callback = null,
                                object cb_param = null)
            {
                XmlNode node = XrpcUtil.CreateRequestNode("player", "getRanking");
                XmlDocument doc = node.OwnerDocument;
                //ここから　ロケーションID追加
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "location_id", GetLocationId()));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "ranking_id", ranking_id));

                var method = new XrpcMethodPlayerGetRanking();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null,8192 * 128 );
            }

            protected override GetRankingResponse ParseHandler(XrpcBase xrpc, object param)
            {
                var result = new GetRankingResponse();

                XmlNode node = xrpc.GetResponseXmlNode();
                result.ranking_id = XmlPropUtil.ReadNodeString(node, "ranking_id");
                // name is always set to an empty string; the reply is not read for it.
                result.name = "";
                // contents is created here, so a reply without rank elements yields an empty list.
                result.contents = new List<JALTEDOR.OblazaXrpcModuleTypes.SystemPlayerScore>();

                XmlNodeList xn_list = node.SelectNodes("rank");
                // Ranks come from position, starting at 1: the third rank element gets rank 3, so
                // the server's ordering decides each rank.
                int rank = 1;
                foreach (XmlNode items in xn_list)
                {
                    SystemPlayerScore thisresult = new SystemPlayerScore();
                    // shogo_id is stored as player_title and chara_id as character; the wire names
                    // differ from the field names.
                    thisresult.player_title = XmlPropUtil.ReadNodeS32(items, "shogo_id");
                    thisresult.character = XmlPropUtil.ReadNodeS32(items, "chara_id");
                    thisresult.score = XmlPropUtil.ReadNodeS32(items, "score");
                    thisresult.player_name = XmlPropUtil.ReadNodeString(items, "name");
                    thisresult.rank = rank;
                    rank++;
                    result.contents.Add(thisresult);
                }

                return result;
            }
        }
    }
}
