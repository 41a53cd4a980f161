/*
 * Sends a game matchMake request describing this machine's match ids, match type, member count,
 * join type, local and global endpoints, ping, player reference and group, then reads matchid,
 * jointype, the global address and port, and hostouttime from the reply. Several parameters go out
 * under different wire names: group_count as teamnum, group_key as teamid, matching_power as
 * matchrank and membercount as matchnum. ParseHandler fills a GameMatchMakeResponse from direct
 * children of the reply node.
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
        // メソッド:マッチメイク
        //
        //------------------------------------------------------
        public class XrpcMethodMatchMake : XrpcMethodBase<GameMatchMakeResponse>
        {
            /// <summary>
            /// 
            /// </summary>
            /// <param name="callback">結果通知用コールバック</param>
            /// <param name="cb_param">cb_param</param>
            public static XrpcBase Request(
                                int matchid,
                                int old_matchid,
                                string matchtype,
                                // 親の場合は、ゲーム人数。
                                // 子の場合は、1人。
                                int membercount,
                                int jointype,
                                string localip,
                                int localport,
                                string globalip,
                                int globalport,
                                int ping,
                                // RefID
                                string ref_id,
                                // 親の場合は、子機の数。
                                // 子の場合は、0
                                int group_count,
                                string group_key,
                                // 親の場合は、マッチングパワーの値。
                                // 子の場合は、-1。
                                int matching_power,
                                Action<XrpcBase, GameMatchMakeResponse, object> callback = null,
                                object cb_param = null)
            {
                // game/matchMake is among the game module methods that AddModule registers.
                XmlNode node = XrpcUtil.CreateRequestNode("game", "matchMake");
                XmlDocument doc = node.OwnerDocument;
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "location_id", GetLocationId()));
                // The current and previous match ids both go as signed 32-bit nodes.
                node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "matchid", matchid));
                node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "old_matchid", old_matchid));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "matchtype", matchtype));
                node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "jointype", jointype));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "localip", localip));
                node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "localport", localport));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "globalip", globalip));
                node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "globalport", globalport));
                node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "ping", ping));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "ref_id", ref_id));
                // group_count is sent as teamnum and group_key as teamid; the wire names differ
                // from the parameter names.
                node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "teamnum", group_count));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "teamid", group_key));
                // matchrank is sent only for a positive matching_power; per the parameter comments
                // a child passes -1 and so sends no matchrank, and 0 is omitted as well.
                if (matching_power > 0)
                    node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "matchrank", matching_power));
                // membercount travels as matchnum and is appended after the optional matchrank
                // element.
                node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "matchnum", membercount));

                var method = new XrpcMethodMatchMake();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null,8192 * 512);
            }

            protected override GameMatchMakeResponse ParseHandler(XrpcBase xrpc, object param)
            {
                var result = new GameMatchMakeResponse();

                XmlNode node = xrpc.GetResponseXmlNode();
                // Match and port values are read as 32-bit integers and hostouttime as 64-bit, all
                // from direct children of the reply.
                result.matchid = XmlPropUtil.ReadNodeS32(node, "matchid");
                result.jointype = XmlPropUtil.ReadNodeS32(node, "jointype");
                result.globalip = XmlPropUtil.ReadNodeString(node, "globalip");
                result.globalport = XmlPropUtil.ReadNodeS32(node, "globalport");
                result.hostouttime = XmlPropUtil.ReadNodeS64(node, "hostouttime");
                result.matchid = XmlPropUtil.ReadNodeS32(node, "matchid");

                return result;
            }
        }
    }
}
