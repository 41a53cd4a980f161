// Stand-in for the platform's card management XRPC module (cardmng: authpass, inquire); the transport registers it itself.
using System;
using System.Xml;
using CYNEBEX.XrpcModuleCardmngTypes;

namespace CYNEBEX.XrpcModuleCardmngTypes
{
    public partial class CardmngInquireResponse
    {
        public string refid;
        public string dataid;
        public bool newflag;
        public bool binded;
        public bool expired;
        public bool ecflag;
    }
}

namespace CYNEBEX
{
    public static partial class AvsEa3Xrpc
    {
        static AvsEa3Xrpc() { s_modules["cardmng"] = new System.Collections.Generic.HashSet<string> { "authpass", "inquire" }; }
    }

    public static partial class XrpcModuleCardmng
    {
        /// <summary>Checks a card's PIN for the player; status 116 when it does not match.</summary>
        public class XrpcMethodAuthpass : XrpcMethodBase
        {
            public static XrpcBase Request(string refid, string pass, Action<XrpcBase, object> callback = null, object cb_param = null)
            {
                XmlNode node = XrpcUtil.CreateRequestNode("cardmng", "authpass");
                node.AppendChild(XmlPropUtil.CreateNodeString(node.OwnerDocument, "refid", refid));
                node.AppendChild(XmlPropUtil.CreateNodeString(node.OwnerDocument, "pass", pass));
                var method = new XrpcMethodAuthpass();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null, 8192 * 128);
            }
            protected override void ParseHandler(XrpcBase xrpc, object param) { }
        }

        /// <summary>Looks a card up; update asks the server to refresh its record.</summary>
        public class XrpcMethodInquire : XrpcMethodBase<CardmngInquireResponse>
        {
            public static XrpcBase Request(CYNEBEX.AvsTypes.CardType cardtype, string cardid, bool update, Action<XrpcBase, CardmngInquireResponse, object> callback = null, object cb_param = null)
            {
                XmlNode node = XrpcUtil.CreateRequestNode("cardmng", "inquire");
                XmlDocument doc = node.OwnerDocument;
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "cardtype", cardtype.ToString()));
                node.AppendChild(XmlPropUtil.CreateNodeString(doc, "cardid", cardid));
                node.AppendChild(XmlPropUtil.CreateNodeBoolean(doc, "update", update));
                var method = new XrpcMethodInquire();
                method.SetCallback(callback, cb_param);
                return method.ExecRequest(node, null, 8192 * 128);
            }
            protected override CardmngInquireResponse ParseHandler(XrpcBase xrpc, object param)
            {
                XmlNode node = xrpc.GetResponseXmlNode();
                return new CardmngInquireResponse
                {
                    refid = XmlPropUtil.ReadNodeString(node, "refid"),
                    dataid = XmlPropUtil.ReadNodeString(node, "dataid"),
                    newflag = XmlPropUtil.ReadNodeBoolean(node, "newflag"),
                    binded = XmlPropUtil.ReadNodeBoolean(node, "binded"),
                    expired = XmlPropUtil.ReadNodeBoolean(node, "expired"),
                    ecflag = XmlPropUtil.ReadNodeBoolean(node, "ecflag"),
                };
            }
        }
    }
}
