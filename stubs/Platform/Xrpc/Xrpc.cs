// Stand-in for the arcade platform's XRPC transport (CYNEBEX XRPC: request nodes, typed property XML, methods, response helpers): requests go in process to XrpcGameServer and are answered on the next frame, as over a network.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace CYNEBEX
{
    /// <summary>Result of one call: fault_code is the transport's, status_code the server's (0 = ok).</summary>
    public partial class XrpcStatus
    {
        public const int FAULT_NO_METHOD = 404, FAULT_TOO_LARGE = 413, FAULT_BAD_RESPONSE = 500;
        public int fault_code;
        public int status_code;
        public bool HasError() { return fault_code != 0 || status_code != 0; }
        public override string ToString() { return $"fault={fault_code} status={status_code}"; }
    }

    /// <summary>One request and its reply.</summary>
    public partial class XrpcBase
    {
        public string Module { get; internal set; }
        public string Method { get; internal set; }
        public XmlNode RequestNode { get; internal set; }
        public XrpcStatus Status { get; } = new XrpcStatus();
        internal XmlNode response;
        public XmlNode GetResponseXmlNode() { return response; }

        /// <summary>Sends the request; as a network does, the answer comes on the next frame: then the server stand-in handles it
        /// (failing as the transport would for an unregistered module/method or an oversized reply) and answered runs.</summary>
        internal static XrpcBase Exec(XmlNode node, int maxResponseSize, Action<XrpcBase> answered)
        {
            var x = new XrpcBase { Module = node.Name, Method = node.Attributes?["method"]?.Value, RequestNode = node };
            UnityEngine.Engine.NextFrame(() =>
            {
                if (!AvsEa3Xrpc.IsRegistered(x.Module, x.Method)) x.Status.fault_code = XrpcStatus.FAULT_NO_METHOD;
                else x.response = XrpcGameServer.Handle(x.Module, x.Method, node, out x.Status.status_code);
                if (x.response != null && maxResponseSize > 0 && x.response.OuterXml.Length > maxResponseSize) { x.Status.fault_code = XrpcStatus.FAULT_TOO_LARGE; x.response = null; }
                answered(x);
            });
            return x;
        }
    }

    /// <summary>A call whose reply is parsed into T.</summary>
    public abstract partial class XrpcMethodBase<T>
    {
        Action<XrpcBase, T, object> m_callback;
        object m_param;
        public void SetCallback(Action<XrpcBase, T, object> callback, object param) { m_callback = callback; m_param = param; }
        protected abstract T ParseHandler(XrpcBase xrpc, object param);

        /// <summary>Sends the request; on the next frame the reply is parsed and the callback called.</summary>
        public XrpcBase ExecRequest(XmlNode node, object option, int maxResponseSize) => XrpcBase.Exec(node, maxResponseSize, xrpc =>
        {
            T result = default(T);
            if (!xrpc.Status.HasError())
            {
                try { result = ParseHandler(xrpc, m_param); }
                catch (Exception e) { UnityEngine.Debug.LogWarning($"XRPC {xrpc.Module}.{xrpc.Method} parse: {e.Message}"); xrpc.Status.fault_code = XrpcStatus.FAULT_BAD_RESPONSE; result = default(T); }
            }
            m_callback?.Invoke(xrpc, result, m_param);
        });
    }

    /// <summary>A call whose reply carries no data.</summary>
    public abstract partial class XrpcMethodBase
    {
        Action<XrpcBase, object> m_callback;
        object m_param;
        public void SetCallback(Action<XrpcBase, object> callback, object param) { m_callback = callback; m_param = param; }
        protected abstract void ParseHandler(XrpcBase xrpc, object param);

        public XrpcBase ExecRequest(XmlNode node, object option, int maxResponseSize) => XrpcBase.Exec(node, maxResponseSize, xrpc =>
        {
            if (!xrpc.Status.HasError())
            {
                try { ParseHandler(xrpc, m_param); }
                catch (Exception e) { UnityEngine.Debug.LogWarning($"XRPC {xrpc.Module}.{xrpc.Method} parse: {e.Message}"); xrpc.Status.fault_code = XrpcStatus.FAULT_BAD_RESPONSE; }
            }
            m_callback?.Invoke(xrpc, m_param);
        });
    }

    public static partial class XrpcUtil
    {
        /// <summary>Makes &lt;call&gt;&lt;module method="..."/&gt;&lt;/call&gt; and returns the module element.</summary>
        public static XmlNode CreateRequestNode(string module, string method)
        {
            var doc = new XmlDocument();
            var call = doc.AppendChild(doc.CreateElement("call"));
            var node = (XmlElement)call.AppendChild(doc.CreateElement(module));
            node.SetAttribute("method", method);
            return node;
        }
    }

    /// <summary>Typed property nodes: &lt;name __type="s32"&gt;1&lt;/name&gt;. Reads take a path below the node and throw when it is missing.</summary>
    public static partial class XmlPropUtil
    {
        static XmlNode Create(XmlDocument doc, string name, string type, string text)
        {
            var e = doc.CreateElement(name);
            e.SetAttribute("__type", type);
            e.InnerText = text ?? "";
            return e;
        }
        public static XmlNode CreateNodeString(XmlDocument doc, string name, string value) { return Create(doc, name, "str", value); }
        public static XmlNode CreateNodeS32(XmlDocument doc, string name, int value) { return Create(doc, name, "s32", value.ToString(CultureInfo.InvariantCulture)); }
        public static XmlNode CreateNodeS64(XmlDocument doc, string name, long value) { return Create(doc, name, "s64", value.ToString(CultureInfo.InvariantCulture)); }
        public static XmlNode CreateNodeBoolean(XmlDocument doc, string name, bool value) { return Create(doc, name, "bool", value ? "1" : "0"); }

        static string Text(XmlNode node, string path)
        {
            var n = node?.SelectSingleNode(path);
            if (n == null) throw new XmlException($"node '{path}' not found");
            return n.InnerText;
        }
        public static string ReadNodeString(XmlNode node, string path) { return Text(node, path); }
        public static int ReadNodeS32(XmlNode node, string path) { return int.Parse(Text(node, path), CultureInfo.InvariantCulture); }
        public static long ReadNodeS64(XmlNode node, string path) { return long.Parse(Text(node, path), CultureInfo.InvariantCulture); }
        public static double ReadNodeDouble(XmlNode node, string path) { return double.Parse(Text(node, path), CultureInfo.InvariantCulture); }
        public static bool ReadNodeBoolean(XmlNode node, string path) { var t = Text(node, path).Trim(); return t == "1" || t.Equals("true", StringComparison.OrdinalIgnoreCase); }
        public static DateTime ReadNodeDate(XmlNode node, string path) { return DateTimeOffset.FromUnixTimeSeconds(long.Parse(Text(node, path), CultureInfo.InvariantCulture)).LocalDateTime; }
        public static int ReadNodeS32WithDefault(XmlNode node, string path, int defaultValue)
        {
            var n = node?.SelectSingleNode(path);
            return n != null && int.TryParse(n.InnerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        }
    }

    /// <summary>Waits for a call with a parsed reply.</summary>
    public partial class XrpcResponseHelper<T>
    {
        public bool isFinish { get; private set; }
        public bool isError { get; private set; }
        public T result { get; private set; }
        public XrpcStatus status { get; private set; } = new XrpcStatus();
        public XrpcBase xrpc { get; private set; }
        public void Callback(XrpcBase xrpc, T result, object param)
        {
            this.xrpc = xrpc; this.result = result; status = xrpc.Status; isError = xrpc.Status.HasError(); isFinish = true;
        }
        public IEnumerator CoWaitForXrpcFinish() { while (!isFinish) yield return null; }
    }

    /// <summary>Waits for a call whose reply carries no data.</summary>
    public partial class XrpcResponseHelperSimple
    {
        public bool isFinish { get; private set; }
        public bool isError { get; private set; }
        public XrpcStatus status { get; private set; } = new XrpcStatus();
        public XrpcBase xrpc { get; private set; }
        public void Callback(XrpcBase xrpc, object param)
        {
            this.xrpc = xrpc; status = xrpc.Status; isError = xrpc.Status.HasError(); isFinish = true;
        }
        public IEnumerator CoWaitForXrpcFinish() { while (!isFinish) yield return null; }
    }

    /// <summary>Registry of the modules and methods the transport will carry.</summary>
    public static partial class AvsEa3Xrpc
    {
        internal static readonly Dictionary<string, HashSet<string>> s_modules = new Dictionary<string, HashSet<string>>();
        public static int Ea3XrpcAddModule(string module, string service, string[] methods)
        {
            lock (s_modules)
            {
                if (!s_modules.TryGetValue(module, out var set)) s_modules[module] = set = new HashSet<string>();
                set.UnionWith(methods);
            }
            return 0;
        }
        /// <summary>Test hook: forgets every module the program registered (the transport's own cardmng stays).</summary>
        public static void ResetModules()
        {
            lock (s_modules) foreach (var m in s_modules.Keys.Where(k => k != "cardmng").ToList()) s_modules.Remove(m);
        }
        public static bool IsRegistered(string module, string method)
        {
            lock (s_modules) return module != null && method != null && s_modules.TryGetValue(module, out var set) && set.Contains(method);
        }
    }
}
