/*
 * Runs matchmaking as a Unity coroutine. MatchMake picks a local IPv4 address, reads ports and
 * identifiers from the common facility, then sends a match-make XRPC request and retries while the
 * server returns the same match ID as the previous round. On success it fills the host address,
 * port, host role and host out time and sets isSucceeded; on a request error it sets isError and
 * stops. A static matchId shared by all instances carries the last returned ID between calls, so
 * results depend on call order.
 */
using CYNEBEX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;

namespace JALTEDOR
{
	// オンラインゲームのマッチングを行うためのクラス
	public class NetGameMatching
	{
		public bool isError { get; private set; } = false;   // エラーが発生したか
		public string Refid { get; set; } = string.Empty;    // マッチメイク参加者のRefid
		public int Ping { get; private set; } = -1;          // サーバから見た、自分のネットワーク遅延値
		public int MatchPower { get; set; } = 0;             // マッチメイキングの影響値
		public bool IgnoreMatchPower { get; set; } = false;  // マッチメイキングの影響値を無視するか
		public string MatchType { get; set; } = "normal";    // マッチメイキング分類名（normalなど）
		public int MemberCount { get; set; } = 6;            // マッチするか判定する人数
		public string GroupKey { get; set; } = "";           // グループ化のキー
		public int GroupCount { get; set; } = 1;             // マッチするか判定するグループ数

		// マッチメイキング完了時に値が設定される変数群
		public bool isSucceeded { get; private set; } = false;         // マッチメイキングが成功したか
		public int MatchID { get; private set; }                       // マッチID
		public string Hostip { get; private set; } = string.Empty;     // ホストの（サーバから見た）IPアドレス。ネットワーク対戦ではこのIPに接続する。
		public int Hostport { get; private set; }                      // ホストの（サーバから見た）ポート番号。ネットワーク対戦ではこのポートに接続する。
		public int ListenPort { get; private set; }                    // ホストであった場合、ホストの接続を待ち受けるポート（サーバから見たポート番号とは異なる）
		public bool isHost { get; private set; } = false;              // 自分がHostだったらtrue
		public DateTime HostOutTime { get; private set; } = default;   // ネットワークプレイの参加可能な終了時間

		// マッチメイキングを行う
		public System.Collections.IEnumerator MatchMake()
		{
			string matchType = MatchType;
			isError = false;
			isSucceeded = false;

			var UserIp = string.Empty;
			NetworkInterface[] netIfs = NetworkInterface.GetAllNetworkInterfaces();
			// With a single interface, its first IPv4 unicast address is used; if it has none,
			// UserIp stays empty.
			if (netIfs.Length == 1)
			{
				// 1つのネットワークインタフェースしかない場合、それがIPアドレスになる
				foreach (var addr in netIfs[0].GetIPProperties().UnicastAddresses)
				{
					if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
					{
						UserIp = addr.Address.ToString();
						break;
					}
				}
			}
			else
			{
				var addressList = new List<string>();
				int addrIndex = -1;

				// 複数のネットワークインタフェースがある
				foreach (var netif in netIfs)
				{
					foreach (var (addr, index) in netif.GetIPProperties().UnicastAddresses.Select((a, i) => (a, i)))
					{
						if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
						{
							var addressString = addr.Address.ToString();
							Debug.Log($"address[{addressList.Count}] {addressString} ");

							if (addressString.IndexOf("172.") == 0) addrIndex = addressList.Count;

							addressList.Add(addressString);
						}
					}
				}

				// 最初のものをIPアドレスとする
				if (addrIndex < 0)
				{
					UserIp = addressList[0];
				}
				else
				{
					Debug.Log("eamdev " + UserIp);
					UserIp = addressList[addrIndex];
				}

			}

			Debug.Log("local ip " + UserIp);

			var resp = new XrpcResponseHelper<OblazaXrpcModuleTypes.GameMatchMakeResponse>();
			// Each facility query returns 0 when it fails, so ListenPort can be 0.
			ListenPort = GetFacilityU16(AvsEa3.FACILITY_PATH_U16.SESSION_MATCH_MAKING_LISTEN_PORT);
			string Localip = GetFacilityIn4addr(AvsEa3.FACILITY_PATH_IN4ADDR.HOST_IPADDR).ToString();
			int localPort = GetFacilityU16(AvsEa3.FACILITY_PATH_U16.NETWORK_TCP_TEST_PORT_0);

			// ポートが設定されていない
			if (localPort == 0)
			{
				// With no test port configured, the ROM game ID and machine type are appended,
				// e.g. "normal" becomes "normal_<game id>_<machine type>", and the chosen local IP
				// and listen port replace the facility values.
				if (string.IsNullOrEmpty(matchType))
				{
					matchType = GetFacilityString(AvsEa3.FACILITY_PATH_STRING.ROM_GAME_ID) + "_" + GetFacilityString(AvsEa3.FACILITY_PATH_STRING.MACHINE_TYPE);
				}
				else
				{
					matchType += "_" + GetFacilityString(AvsEa3.FACILITY_PATH_STRING.ROM_GAME_ID) + "_" + GetFacilityString(AvsEa3.FACILITY_PATH_STRING.MACHINE_TYPE);
				}

				Localip = UserIp;
				localPort = ListenPort;
			}

			// orgMatchId is this instance's previous result, 0 on a new instance; the ID sent is
			// the shared static value, -1 before any match.
			var orgMatchId = MatchID;
			MatchID = matchId;
			var retryCount = 0;
			while (true)
			{
				// At most three requests are sent; after the third, the last response is used even
				// if its ID repeats.
				if (retryCount >= 3)
				{
					Debug.Log($"MatchMake : retry max matchId={matchId}");
					break;
				}
				if (retryCount > 0)
				{
					Debug.Log($"MatchMake : retry count={retryCount} matchId={matchId}");
					resp = new XrpcResponseHelper<OblazaXrpcModuleTypes.GameMatchMakeResponse>();
				}
				++retryCount;

				OblazaXrpcModule.XrpcMethodMatchMake.Request(
					MatchID,
					orgMatchId,
					matchType,                             // マッチメイキングタイプの文字列
					MemberCount,
					1,                                     // ネットワーク分類番号
					UserIp,
					ListenPort,
					Localip,
					localPort,
					Ping,
					Refid,
					GroupCount,
					GroupKey,
					IgnoreMatchPower ? -1 : MatchPower,    // マッチング影響値
					resp.Callback
				);
				yield return resp.CoWaitForXrpcFinish();

				if (resp.isError)
				{
					// On error, isSucceeded stays false and none of the host fields are updated.
					isError = true;
					yield break;
				}
				MatchID = resp.result.matchid;
				// The loop ends once the server returns an ID different from the one sent; e.g.
				// sent 42 and got 42 retries, got 43 stops.
				if (matchId != resp.result.matchid)
				{
					break;
				}
			}
			// ユニークなIDにする
			matchId = MatchID;

			Hostip = resp.result.globalip;
			Hostport = resp.result.globalport;

			// hostouttime is read as Unix milliseconds, and the resulting DateTime holds the UTC
			// clock value.
			var EndTime = DateTimeOffset.FromUnixTimeMilliseconds(resp.result.hostouttime).DateTime;

			// 最大時間の計算
			var MaxTime = DateTimeOffset.FromUnixTimeMilliseconds((long)Avs.ClockGet(AvsTypes.AVS_CLOCK.ADJUST) + 350000L).DateTime;
			// The end time is capped at the adjusted clock plus 350000 ms, so a far-off server
			// value cannot stretch the joinable window beyond that.
			if (EndTime > MaxTime)
			{
				// もしかしてローカルの時間が大幅にずれてる？ターミナルとの時差が大きくなっている？？
				Debug.LogError($"マッチメイク終了時間がおかしい {EndTime} > {MaxTime} , hostouttime:{resp.result.hostouttime}");
				EndTime = MaxTime;
			}

			HostOutTime = EndTime;
			// This machine is host only when the join type equals SERVER.
			isHost = resp.result.jointype == (int)OblazaXrpcModuleTypes.GameMatchJoinType.SERVER;

			isSucceeded = true;

			Debug.Log($"MatchMake result: MatchID:{MatchID} HostIP:{Hostip} isHost:{isHost} HostOutTime:{HostOutTime}");
		}
		
		/// <summary>
		/// 共通ファシリティから値を取得
		/// </summary>
		/// <param name="type">FACILITY_PATH_U16</param>
		/// <returns></returns>
		private static ushort GetFacilityU16(AvsEa3.FACILITY_PATH_U16 type)
		{
			ushort value;
			// Each facility helper returns the queried value when the query result is positive,
			// otherwise 0, a default address or an empty string.
			if (AvsEa3.Ea3QueryFacilityPathU16(type, out value) > 0)
			{
				return value;
			}

			return 0;
		}

		/// <summary>
		/// 共通ファシリティから値を取得
		/// </summary>
		/// <param name="type">FACILITY_PATH_IN4ADDR</param>
		/// <returns></returns>
		private static AvsTypes.avs_net_in4_addr GetFacilityIn4addr(AvsEa3.FACILITY_PATH_IN4ADDR type)
		{
			AvsTypes.avs_net_in4_addr value = new AvsTypes.avs_net_in4_addr();
			if (AvsEa3.Ea3QueryFacilityPathIn4addr(type, ref value) > 0)
			{
				return value;
			}

			return new AvsTypes.avs_net_in4_addr();
		}

		/// <summary>
		/// 共通ファシリティから値を取得
		/// </summary>
		/// <param name="type">FACILITY_PATH_STRING</param>
		/// <returns></returns>
		private static string GetFacilityString(AvsEa3.FACILITY_PATH_STRING type)
		{
			System.Text.StringBuilder value = new System.Text.StringBuilder(256);
			// The builder's capacity of 256 is passed as the longest string the query may write.
			if (AvsEa3.Ea3QueryFacilityPathString(type, value, value.Capacity) > 0)
			{
				return value.ToString();
			}

			return "";
		}

		/// <summary>
		/// Shared by every instance; it holds the last match ID returned and is sent as the request
		/// ID on the next MatchMake.
		/// </summary>
		private static int matchId = -1;
	}
}
