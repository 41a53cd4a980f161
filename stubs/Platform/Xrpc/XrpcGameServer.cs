// Stand-in for the game's server behind XRPC: keeps what player/system dataSave stored, in "server.json" in the run folder
// (read again on the next start, as a cabinet's restart does not restart its server), and answers loads with it;
// answers the other calls with a plain valid reply built from the request; cardmng answers for registered cards only, with each card's e-money flag.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml;

namespace CYNEBEX
{
    public static partial class XrpcGameServer
    {
        public const int STATUS_OK = 0, STATUS_ERROR = 1, STATUS_NO_CARD = 112, STATUS_BAD_PASSWORD = 116, STATUS_NO_DATA = 123;
        public const int JOIN_SERVER = 1, JOIN_CLIENT = 2;
        public const long HOST_WAIT_MS = 60000;

        public sealed class Record { public long dataid; public string datatype, slotid, jsondata; public int data_ev, version; public long updatetime; }
        public sealed class Receipt { public string baseid, gachatype, note = "", gachaid; public long ghid, outtime; public int quantity = 1; }
        public sealed class SystemRecord { public long sysdataid, updatetime, starttime, endtime, targettime; public string sysdatatype, id, slotid, jsondata; public int data_ev, version; }
        /// <summary>omake is in hundredths; items is the lineup a draw picks from (omakeitems when empty).</summary>
        public sealed class GachaSchedule { public string gachaid, gachatype = "1"; public long starttime, endtime; public int omake; public List<string> omakeitems = new List<string>(), items = new List<string>(); }
        public sealed class ResultRecord { public string resulttype, id, ref_id, jsondata; public int data_ev, version; public long time; }
        public sealed class Card { public string uid, refid, dataid, pin; public bool ecflag; }
        public sealed class Match { public int matchid, members, capacity; public string matchtype, hostRefId, globalip; public int globalport; public long outtime; }

        public static readonly Dictionary<string, Dictionary<(string, string), Record>> Players = new Dictionary<string, Dictionary<(string, string), Record>>();
        /// <summary>Join records (datatype starting with "_"), by (datatype, slotid, ref_id).</summary>
        public static readonly Dictionary<(string, string, string), Record> Joins = new Dictionary<(string, string, string), Record>();
        public static readonly Dictionary<string, List<Receipt>> PendingReceipts = new Dictionary<string, List<Receipt>>();
        public static readonly HashSet<string> CheckedIn = new HashSet<string>();
        public static readonly List<SystemRecord> SystemData = new List<SystemRecord>();
        public static readonly List<GachaSchedule> GachaSchedules = new List<GachaSchedule>();
        public static readonly List<ResultRecord> Results = new List<ResultRecord>();
        public static readonly List<XmlNode> Reports = new List<XmlNode>();
        public static readonly Dictionary<string, Card> Cards = new Dictionary<string, Card>();
        public static readonly List<Match> Matches = new List<Match>();
        /// <summary>Test hook: the next N calls of "module.method" fail with STATUS_ERROR, as a server fault would.</summary>
        public static readonly Dictionary<string, int> FailNext = new Dictionary<string, int>();
        public static long BootId { get; private set; }
        static long s_nextId = 1;
        static int s_nextMatch = 1;
        static Random s_random = new Random(1);

        public const string FileName = "server.json";
        static string s_folder; // the run folder whose file the store belongs to

        /// <summary>Test hook: the server forgets everything; the store belongs to the current run folder.</summary>
        public static void Reset()
        {
            lock (Players)
            {
                Players.Clear(); Joins.Clear(); PendingReceipts.Clear(); CheckedIn.Clear(); SystemData.Clear(); GachaSchedules.Clear();
                Results.Clear(); Reports.Clear(); FailNext.Clear(); Cards.Clear(); Matches.Clear(); BootId = 0; s_nextId = 1; s_nextMatch = 1; s_random = new Random(1);
                s_folder = UnityEngine.Engine.RunFolder;
            }
        }

        /// <summary>What a new process starts with: nothing in memory; the next call reads the store's file again.</summary>
        public static void Forget() { lock (Players) s_folder = null; }

        public static void RegisterCard(string uid, string refid, string pin, bool ecflag = false) { lock (Players) { Bind(); Cards[uid] = new Card { uid = uid, refid = refid, dataid = refid, pin = pin, ecflag = ecflag }; Save(); } }

        /// <summary>The store as its file holds it.</summary>
        sealed class Store
        {
            public Dictionary<string, List<Record>> players;
            public List<KeyValuePair<(string, string, string), Record>> joins;
            public Dictionary<string, List<Receipt>> receipts;
            public HashSet<string> checkedIn;
            public List<SystemRecord> system;
            public List<GachaSchedule> gacha;
            public List<ResultRecord> results;
            public Dictionary<string, Card> cards;
            public List<Match> matches;
            public long bootId, nextId = 1;
            public int nextMatch = 1;
        }
        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true };
        static string StorePath => Path.Combine(UnityEngine.Engine.RunFolder, FileName);

        /// <summary>On the first call in a run folder (or after Forget), the store is read from that folder's file.</summary>
        static void Bind()
        {
            if (s_folder == UnityEngine.Engine.RunFolder) return;
            Reset();
            if (!File.Exists(StorePath)) return;
            var st = JsonSerializer.Deserialize<Store>(File.ReadAllText(StorePath), s_json);
            foreach (var p in st.players) Players[p.Key] = p.Value.ToDictionary(r => (r.datatype, r.slotid));
            foreach (var j in st.joins) Joins[j.Key] = j.Value;
            foreach (var r in st.receipts) PendingReceipts[r.Key] = r.Value;
            CheckedIn.UnionWith(st.checkedIn); SystemData.AddRange(st.system); GachaSchedules.AddRange(st.gacha); Results.AddRange(st.results); Matches.AddRange(st.matches);
            foreach (var c in st.cards) Cards[c.Key] = c.Value;
            BootId = st.bootId; s_nextId = st.nextId; s_nextMatch = st.nextMatch;
        }

        static void Save()
        {
            Directory.CreateDirectory(UnityEngine.Engine.RunFolder);
            File.WriteAllText(StorePath, JsonSerializer.Serialize(new Store
            {
                players = Players.ToDictionary(p => p.Key, p => p.Value.Values.ToList()), joins = Joins.ToList(), receipts = PendingReceipts, checkedIn = CheckedIn,
                system = SystemData, gacha = GachaSchedules, results = Results, cards = Cards, matches = Matches, bootId = BootId, nextId = s_nextId, nextMatch = s_nextMatch,
            }, s_json));
        }

        static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        // ---- request reading / reply writing
        static string S(XmlNode req, string name) => req.SelectSingleNode(name)?.InnerText;
        static int I(XmlNode req, string name) => int.TryParse(S(req, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0;
        static XmlElement Add(XmlNode parent, string name, string type, string text)
        {
            var doc = parent.OwnerDocument;
            var e = (XmlElement)parent.AppendChild(doc.CreateElement(name));
            if (type != null) { e.SetAttribute("__type", type); e.InnerText = text ?? ""; }
            return e;
        }
        static void Str(XmlNode p, string n, string v) => Add(p, n, "str", v);
        static void S32(XmlNode p, string n, long v) => Add(p, n, "s32", v.ToString(CultureInfo.InvariantCulture));
        static void S64(XmlNode p, string n, long v) => Add(p, n, "s64", v.ToString(CultureInfo.InvariantCulture));

        /// <summary>Answers one request: returns the reply's module element and the status code.</summary>
        internal static XmlNode Handle(string module, string method, XmlNode req, out int status)
        {
            var doc = new XmlDocument();
            var res = (XmlElement)doc.AppendChild(doc.CreateElement("response")).AppendChild(doc.CreateElement(module));
            lock (Players)
            {
                Bind();
                string call = module + "." + method;
                if (FailNext.TryGetValue(call, out int fails) && fails > 0) { FailNext[call] = fails - 1; status = STATUS_ERROR; }
                else try { status = Answer(call, req, res); }
                catch (Exception e) { UnityEngine.Debug.LogWarning($"server {module}.{method}: {e.Message}"); status = STATUS_ERROR; }
                Save();
            }
            res.SetAttribute("status", status.ToString(CultureInfo.InvariantCulture));
            return res;
        }

        static int Answer(string call, XmlNode req, XmlNode res)
        {
            string refId = S(req, "ref_id");
            switch (call)
            {
                case "player.checkIn":
                    Add(res, "is_login_already", "bool", CheckedIn.Contains(refId) ? "1" : "0");
                    CheckedIn.Add(refId);
                    return STATUS_OK;
                case "player.checkOut":
                    CheckedIn.Remove(refId);
                    return STATUS_OK;
                case "player.dataSave":
                    return DataSave(refId, req);
                case "player.dataLoad":
                    return DataLoad(refId, S(req, "datatype"), S(req, "slotid"), res);
                case "player.drawChaseGacha":
                    return DrawGacha(refId, S(req, "gachaid"), I(req, "nren"), res);
                case "player.getRanking":
                {
                    string rankingId = S(req, "ranking_id");
                    Str(res, "ranking_id", rankingId);
                    foreach (var r in RankingOf(rankingId))
                    {
                        var rank = Add(res, "rank", null, null);
                        JsonElement j = ParseJson(r.jsondata);
                        bool hide = Prop(j, "hideName") == "true";
                        S32(rank, "shogo_id", hide ? 1 : long.Parse(Prop(j, "shogo_id") ?? "0", CultureInfo.InvariantCulture));
                        S32(rank, "chara_id", long.Parse(Prop(j, "max_score_chara_id") ?? "0", CultureInfo.InvariantCulture));
                        S32(rank, "score", r.data_ev);
                        Str(rank, "name", Prop(j, "name") ?? "");
                    }
                    return STATUS_OK;
                }
                case "player.getNowRank":
                {
                    string rankingId = S(req, "ranking_id");
                    int score = I(req, "score");
                    Str(res, "ranking_id", rankingId);
                    S32(res, "score", score);
                    S32(res, "nowrank", 1 + Joins.Where(p => p.Key.Item1 == "_rankingdata" && p.Key.Item2 == rankingId && p.Key.Item3 != refId).Count(p => p.Value.data_ev > score));
                    return STATUS_OK;
                }
                case "system.dataSave":
                {
                    var j = req.SelectSingleNode("sdata/json");
                    var rec = new SystemRecord { sysdatatype = S(j, "sysdatatype"), id = S(j, "id"), slotid = S(j, "slotid"), jsondata = S(j, "jsondata"), data_ev = I(j, "data_ev"), version = I(j, "version") };
                    PutSystemData(rec);
                    return STATUS_OK;
                }
                case "system.dataLoad":
                {
                    string id = S(req, "id"), type = S(req, "sysdatatype"), slot = S(req, "slotid");
                    var sdata = Add(res, "sdata", null, null);
                    foreach (var r in SystemData.Where(r => (id == null || r.id == id) && (type == null || r.sysdatatype == type) && (slot == null || r.slotid == slot)))
                    {
                        var j = Add(sdata, "json", null, null);
                        S64(j, "sysdataid", r.sysdataid); Str(j, "sysdatatype", r.sysdatatype); Str(j, "id", r.id); Str(j, "slotid", r.slotid);
                        Str(j, "jsondata", r.jsondata); S32(j, "data_ev", r.data_ev); S64(j, "updatetime", r.updatetime); S32(j, "version", r.version);
                        S64(j, "starttime", r.starttime); S64(j, "endtime", r.endtime); S64(j, "targettime", r.targettime);
                    }
                    return STATUS_OK;
                }
                case "system.getGachaSchedule":
                    foreach (var g in GachaSchedules)
                    {
                        var s = Add(res, "schedule", null, null);
                        Str(s, "gachaid", g.gachaid); Str(s, "gachatype", g.gachatype); S64(s, "starttime", g.starttime); S64(s, "endtime", g.endtime); S32(s, "omake", g.omake);
                        foreach (var b in g.omakeitems) Str(Add(s, "omakeitem", null, null), "baseid", b);
                    }
                    return STATUS_OK;
                case "system.pcbBoot":
                {
                    var p = Add(res, "param", null, null);
                    Str(p, "mode", "main");
                    Add(p, "timestamp", "time", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture));
                    Add(p, "timestamp_adjust", "bool", "1");
                    S64(res, "boot_id", ++BootId);
                    return STATUS_OK;
                }
                case "system.setPcbUpdateStatus":
                case "system.reportAssetDownloadProgress":
                    Reports.Add(req);
                    return STATUS_OK;
                case "game.saveResult":
                {
                    var j = req.SelectSingleNode("gdata/json");
                    Results.Add(new ResultRecord { resulttype = S(j, "resulttype"), id = S(j, "id"), ref_id = refId, jsondata = S(j, "jsondata"), data_ev = I(j, "data_ev"), version = I(j, "version"), time = Now });
                    return STATUS_OK;
                }
                case "game.matchMake":
                    return MatchMake(req, res);
                case "game.getRankUpData":
                    if (req.SelectSingleNode("season_id") != null) S32(res, "season_id", I(req, "season_id"));
                    return STATUS_OK;
                case "cardmng.authpass":
                {
                    var card = Cards.Values.FirstOrDefault(c => c.refid == S(req, "refid"));
                    return card != null && card.pin == S(req, "pass") ? STATUS_OK : STATUS_BAD_PASSWORD;
                }
                case "cardmng.inquire":
                {
                    if (!Cards.TryGetValue(S(req, "cardid") ?? "", out var card)) return STATUS_NO_CARD;
                    Str(res, "refid", card.refid); Str(res, "dataid", card.dataid);
                    Add(res, "newflag", "bool", "0"); Add(res, "binded", "bool", "1"); Add(res, "expired", "bool", "0");
                    Add(res, "ecflag", "bool", card.ecflag ? "1" : "0");
                    return STATUS_OK;
                }
            }
            return STATUS_ERROR; // registered but unknown to the server
        }

        public static void PutSystemData(SystemRecord rec)
        {
            SystemData.RemoveAll(r => r.sysdatatype == rec.sysdatatype && r.id == rec.id && r.slotid == rec.slotid);
            rec.sysdataid = s_nextId++;
            if (rec.updatetime == 0) rec.updatetime = Now;
            SystemData.Add(rec);
        }

        static int DataSave(string refId, XmlNode req)
        {
            if (string.IsNullOrEmpty(refId)) return STATUS_ERROR;
            if (!Players.TryGetValue(refId, out var data)) Players[refId] = data = new Dictionary<(string, string), Record>();
            foreach (XmlNode j in req.SelectNodes("pdata/json"))
            {
                var rec = new Record { dataid = s_nextId++, datatype = S(j, "datatype"), slotid = S(j, "slotid"), jsondata = S(j, "jsondata") ?? "", data_ev = I(j, "data_ev"), version = I(j, "version"), updatetime = Now };
                if (rec.datatype != null && rec.datatype.StartsWith("_")) { Joins[(rec.datatype, rec.slotid, refId)] = rec; continue; }
                if (rec.jsondata.Length == 0) data.Remove((rec.datatype, rec.slotid)); // an empty record clears the slot
                else data[(rec.datatype, rec.slotid)] = rec;
            }
            var received = (S(req, "gachaitem") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => long.Parse(s, CultureInfo.InvariantCulture)).ToHashSet();
            if (PendingReceipts.TryGetValue(refId, out var pending)) pending.RemoveAll(r => received.Contains(r.ghid));
            return STATUS_OK;
        }

        static int DataLoad(string refId, string datatype, string slotid, XmlNode res)
        {
            if (refId == null || !Players.TryGetValue(refId, out var data) || data.Count == 0) return STATUS_NO_DATA;
            var pdata = Add(res, "pdata", null, null);
            foreach (var r in data.Values.Where(r => (datatype == null || r.datatype == datatype) && (slotid == null || r.slotid == slotid)))
            {
                var j = Add(pdata, "json", null, null);
                S64(j, "dataid", r.dataid); Str(j, "datatype", r.datatype); Str(j, "slotid", r.slotid); Str(j, "jsondata", r.jsondata);
                S32(j, "data_ev", r.data_ev); S64(j, "updatetime", r.updatetime); S32(j, "version", r.version);
            }
            Add(res, "entries", null, null);
            if (PendingReceipts.TryGetValue(refId, out var pending)) foreach (var r in pending) WriteReceipt(res, r);
            return STATUS_OK;
        }

        static void WriteReceipt(XmlNode res, Receipt r)
        {
            var g = Add(res, "gacha", null, null);
            Str(g, "baseid", r.baseid); S64(g, "ghid", r.ghid); Str(g, "gachatype", r.gachatype); S64(g, "outtime", r.outtime);
            S32(g, "quantity", r.quantity); Str(g, "note", r.note); Str(g, "gachaid", r.gachaid);
        }

        /// <summary>Draws nren picks from the gacha's lineup; they stay pending (returned by dataLoad) until a dataSave lists their ghid.</summary>
        static int DrawGacha(string refId, string gachaId, int nren, XmlNode res)
        {
            var g = GachaSchedules.FirstOrDefault(s => s.gachaid == gachaId);
            var lineup = g == null ? null : (g.items.Count > 0 ? g.items : g.omakeitems);
            if (string.IsNullOrEmpty(refId) || lineup == null || lineup.Count == 0 || nren <= 0) return STATUS_ERROR;
            if (!PendingReceipts.TryGetValue(refId, out var pending)) PendingReceipts[refId] = pending = new List<Receipt>();
            for (int i = 0; i < nren; i++)
            {
                var r = new Receipt { baseid = lineup[s_random.Next(lineup.Count)], ghid = s_nextId++, gachatype = g.gachatype, gachaid = gachaId, outtime = Now };
                pending.Add(r);
                WriteReceipt(res, r);
            }
            return STATUS_OK;
        }

        static IEnumerable<Record> RankingOf(string rankingId) =>
            Joins.Where(p => p.Key.Item1 == "_rankingdata" && p.Key.Item2 == rankingId).Select(p => p.Value).OrderByDescending(r => r.data_ev);

        static JsonElement ParseJson(string s) { try { return JsonDocument.Parse(string.IsNullOrEmpty(s) ? "{}" : s).RootElement; } catch (JsonException) { return JsonDocument.Parse("{}").RootElement; } }
        static string Prop(JsonElement j, string name) =>
            j.ValueKind == JsonValueKind.Object && j.TryGetProperty(name, out var v) ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : null;

        /// <summary>Joins an open match of the same type (as client of its host) or opens a new one with the caller as host.</summary>
        static int MatchMake(XmlNode req, XmlNode res)
        {
            long now = Now;
            string type = S(req, "matchtype"), refId = S(req, "ref_id");
            Matches.RemoveAll(m => m.outtime <= now);
            var match = Matches.FirstOrDefault(m => m.matchtype == type && m.members < m.capacity && m.hostRefId != refId);
            int jointype = JOIN_CLIENT;
            if (match == null)
            {
                int sent = I(req, "matchid");
                if (s_nextMatch == sent) s_nextMatch++;
                match = new Match { matchid = s_nextMatch++, matchtype = type, hostRefId = refId, globalip = S(req, "globalip"), globalport = I(req, "globalport"), capacity = Math.Max(1, I(req, "matchnum")), outtime = now + HOST_WAIT_MS };
                Matches.Add(match);
                jointype = JOIN_SERVER;
            }
            match.members++;
            S32(res, "matchid", match.matchid); S32(res, "jointype", jointype); Str(res, "globalip", match.globalip); S32(res, "globalport", match.globalport); S64(res, "hostouttime", match.outtime);
            return STATUS_OK;
        }
    }
}
