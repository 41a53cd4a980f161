/*
 * Fetches rank-up data with the game getRankUpData call, optionally for one season, and parses
 * every data element into a rank with its cont_avg, cont_stddev and count, plus season_id and
 * season_border from the reply root. The rank value is shifted by one while parsing. The class
 * also carries facility-query helpers with the same fallback rules as the pcbBoot helpers: empty
 * string, zero or a four-byte address when a query does not report a positive result.
 */
using System;
using System.Text;
using System.Xml;
using CYNEBEX;
using static JALTEDOR.OblazaXrpcModuleTypes;

namespace JALTEDOR
{
    public static partial class OblazaXrpcModule
    {
        //------------------------------------------------------
        //
        // メソッド:ランクアップ基準取得
        //
        //------------------------------------------------------
        public class XrpcGameGetRankUpData : XrpcMethodBase<GameGetRankUpData>
        {
            /// <summary>
            /// 
            /// </summary>
            /// <param name="league_session_id">シーズンID</param>
            /// <param name="callback">結果通知用コールバック</param>
            /// <param name="cb_param">cb_param</param>
            public static XrpcBase Request(
                                int league_session_id,
                                Action<XrpcBase, GameGetRankUpData, object> callback = null,
                                object cb_param = null)
            {
                XmlNode node = XrpcUtil.CreateRequestNode("game", "getRankUpData");
                XmlDocument doc = node.OwnerDocument;
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "location_id", GetLocationId()));

                // A league_session_id of 0 leaves season_id out of the request, so 0 acts as "no
                // season given".
                if (league_session_id != 0) {
                    node.AppendChild(XmlPropUtil.CreateNodeS32(doc, "season_id", league_session_id));
                }

                var method = new XrpcGameGetRankUpData();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null, 8192 * 512);
            }

            protected override GameGetRankUpData ParseHandler(XrpcBase xrpc, object param)
            {
                GameGetRankUpData result = new GameGetRankUpData();
                // The list is created before parsing, so a reply with no data elements yields an
                // empty list.
                result.data = new System.Collections.Generic.List<GameGetRankUpData.Data>();

                XmlNode node = xrpc.GetResponseXmlNode();

                foreach (XmlNode data_node in node.SelectNodes("data"))
                {
                    var item = new GameGetRankUpData.Data();
                    result.data.Add(item);
                    // rank is read as a string and parsed below; a missing or non-numeric value
                    // makes the parse throw, and none of the later fields are read.
                    var _rank = XmlPropUtil.ReadNodeString(data_node, "rank");
                    //membershipのランクに合わせて＋１する
                    item.rank = (ChaseGame.GameConstants.MatchingRank)(int.Parse(_rank) + 1);

                    // cont_avg and cont_stddev are read as doubles and count as a 32-bit integer.
                    item.cont_avg = XmlPropUtil.ReadNodeDouble(data_node, "cont_avg");
                    item.cont_stddev = XmlPropUtil.ReadNodeDouble(data_node, "cont_stddev");
                    item.count = XmlPropUtil.ReadNodeS32(data_node, "count");
                }
                // These two reads use the WithDefault variant, so a reply without season_id or
                // season_border gives 0 for each.
                result.season_id = XmlPropUtil.ReadNodeS32WithDefault(node, "season_id", 0);
                result.season_border = XmlPropUtil.ReadNodeS32WithDefault(node, "season_border", 0);
                return result;
            }

            /// <summary>
            /// 機器情報を取得する文字列
            /// </summary>
            /// <param name="type">機器情報の種類</param>
            /// <returns>情報の文字列</returns>
            public static string GetFacilityString(CYNEBEX.AvsEa3.FACILITY_PATH_STRING type)
            {
                StringBuilder sb = new StringBuilder(64);
                // The buffer has capacity 64; only a positive query result returns its text,
                // otherwise "" is returned.
                if (CYNEBEX.AvsEa3.Ea3QueryFacilityPathString(type, sb, sb.Capacity) > 0)
                {
                    return sb.ToString();
                }
                return "";
            }

            /// <summary>
            /// 機器情報を取得する
            /// </summary>
            /// <param name="type">機器情報の種類</param>
            /// <returns>情報の値</returns>
            private static byte GetFacilityU8(CYNEBEX.AvsEa3.FACILITY_PATH_U8 type)
            {
                byte result;
                // On a non-positive query result 0 is returned instead of the out value.
                if (CYNEBEX.AvsEa3.Ea3QueryFacilityPathU8(type, out result) > 0) return result;
                return 0;
            }

            /// <summary>
            /// 機器情報を取得する
            /// </summary>
            /// <param name="type">機器情報の種類</param>
            /// <returns>情報の値</returns>
            private static UInt16 GetFacilityU16(CYNEBEX.AvsEa3.FACILITY_PATH_U16 type)
            {
                UInt16 result;
                // A port-sized value is returned only on a positive query result, otherwise 0.
                if (CYNEBEX.AvsEa3.Ea3QueryFacilityPathU16(type, out result) > 0) return result;
                return 0;
            }

            /// <summary>
            /// 機器情報を取得する
            /// </summary>
            /// <param name="type">機器情報の種類</param>
            /// <returns>情報の値</returns>
            private static int GetFacilityS32(CYNEBEX.AvsEa3.FACILITY_PATH_S32 type)
            {
                int result;
                // A failed query gives 0, the same as a real stored value of 0.
                if (CYNEBEX.AvsEa3.Ea3QueryFacilityPathS32(type, out result) > 0) return result;
                return 0;
            }

            /// <summary>
            /// 機器情報を取得する
            /// </summary>
            /// <param name="type">機器情報の種類</param>
            /// <returns>情報の値</returns>
            private static CYNEBEX.AvsTypes.avs_net_in4_addr GetFacilityIn4addr(CYNEBEX.AvsEa3.FACILITY_PATH_IN4ADDR type)
            {
                // The struct must be initialised because it is passed by ref; default leaves addr8
                // null.
                CYNEBEX.AvsTypes.avs_net_in4_addr result = default(CYNEBEX.AvsTypes.avs_net_in4_addr);
                if (CYNEBEX.AvsEa3.Ea3QueryFacilityPathIn4addr(type, ref result) > 0) return result;
                // On failure the returned struct holds a four-byte addr8 array, so callers get a
                // non-null array on this path as well.
                return new CYNEBEX.AvsTypes.avs_net_in4_addr { addr8 = new byte[4] };
            }

        }


    }
}
