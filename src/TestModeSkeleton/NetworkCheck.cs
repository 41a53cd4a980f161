/*
 * Shows live network status on a test-mode screen: whether three keepalive targets (router,
 * center, server) are reachable, the adapter's address settings, the domain name, the NTP server,
 * the MAC address and the participation status. Start launches CoCheck and waits for the menu-exit
 * input before calling Exit. CoCheck redraws everything every frame. CoSetArrow runs alongside it
 * and passes an animated arrow string through a callback, which ConnectionDisp draws on connected
 * paths. Each ConnectionDisp holds one keepalive handle and shows ping counts relative to when the
 * screen opened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using TestModeSkeleton.TestModeExtensions;
using UnityEngine;
using UnityEngine.UI;
using static CYNEBEX.AvsEa3;
using static CYNEBEX.AvsNet;
using static CYNEBEX.AvsTypes;
using KEEPALIVE_STATUS = CYNEBEX.AvsTypes.KEEPALIVE_STATUS;

namespace TestModeSkeleton
{
    public class NetworkCheck : TestModeBase
    {
        [Tooltip("接続パス")]
        [SerializeField]
        private Text[] pathTexts;

        [Tooltip("接続ポイント")]
        [SerializeField]
        private Text[] pointTexts;

        [Tooltip("ping状態")]
        [SerializeField]
        private Text[] pingTexts;

        [Tooltip("接続状態")]
        [SerializeField]
        private Text statusText;

        [Tooltip("IP ADDRESS")]
        [SerializeField]
        private Text ipAddressText;

        [Tooltip("SUBNET MASK")]
        [SerializeField]
        private Text subNetMaskText;

        [Tooltip("DEFAULT ROOTER")]
        [SerializeField]
        private Text defaultRouterText;

        [Tooltip("DOMAIN NAME")]
        [SerializeField]
        private Text domainNameText;

        [Tooltip("DNS SERVER")]
        [SerializeField]
        private Text dnsServerText;

        [Tooltip("DHCP SERVER")]
        [SerializeField]
        private Text dhcpServerText;

        [Tooltip("NTP SERVER")]
        [SerializeField]
        private Text ntpServerText;

        [Tooltip("MAC ADDRESS")]
        [SerializeField]
        private Text macAddressText;

        [Tooltip("パーティシペーションの状態")]
        [SerializeField]
        private Text ppStatusText;

        protected override string TitleName => "<l>NETWORK CHECK</l>";

        /// <summary>
        /// These values index pathTexts, pointTexts, pingTexts and the states list, so the arrays
        /// need at least three entries, in this order.
        /// </summary>
        public enum Path { Router, Center, Server }

        private IEnumerator Start()
        {
            help.Set(TestModeHelp.HelpType.Exit, false);

            StartCoroutine( CoCheck() );

            // CoCheck loops with no exit test of its own, so leaving this screen depends only on
            // this wait.
            yield return new WaitUntil(() => SingletonBehaviour<TestModeInput>.Instance.IsMenuExit());

            Exit();
        }

        private IEnumerator CoCheck()
        {
            var arrow = "";
            // The lambda writes to the local arrow, and each CoCheck pass reads its latest value.
            // The arrow therefore animates at CoSetArrow's pace while everything else refreshes
            // every frame.
            StartCoroutine(CoSetArrow(s => arrow = s));

            var states = new List<ConnectionDisp>
            {
                new ConnectionDisp(pathTexts[0], pointTexts[0], pingTexts[0], KeepaliveFindByName("router")),
                new ConnectionDisp(pathTexts[1], pointTexts[1], pingTexts[1], KeepaliveFindByName("center")),
                new ConnectionDisp(pathTexts[2], pointTexts[2], pingTexts[2], KeepaliveFindByName("server"))
            };

            while (true)
            {
                states.ForEach(s => s.Update(arrow));
                // The overall status follows only the server path, so the screen shows NOT
                // CONNECTED even when the router or center path alone is up.
                statusText.SetLocalizedText(states[(int)Path.Server].IsConnect ? "<color=lime><l>CONNECTED</l></color>" : "<color=red><l>NOT CONNECTED</l></color>");

                NetCtrlFlush();
                ipAddressText.text = ToString(NetCtrlAddress());
                subNetMaskText.text = ToString(NetCtrlNetmask());
                defaultRouterText.text = ToString(NetCtrlGateway());
                domainNameText.text = DomainName.Get();
                dnsServerText.text = ToString(NetCtrlDns0()) + "\n" + ToString(NetCtrlDns1());
                dhcpServerText.text = ToString(NetCtrlDhcp());
                ntpServerText.text = ToString(GetNtpServer());
                macAddressText.text = ToString(NetCtrlMac());
                // Any participation status other than the three listed is shown as a red dash.
                switch (Ea3GetPpStatus())
                {
                    case EA3_PP_STATUS.EA3_PP_STATUS_DISABLE: ppStatusText.SetLocalizedText("<color=red><l>NO/DISABLE</l></color>"); break;
                    case EA3_PP_STATUS.EA3_PP_STATUS_NOT_AVAILABLE: ppStatusText.SetLocalizedText("<color=red><l>NO/NOT AVAILABLE</l></color>"); break;
                    case EA3_PP_STATUS.EA3_PP_STATUS_AVAILABLE: ppStatusText.SetLocalizedText("<color=lime><l>NO/AVAILABLE</l></color>"); break;
                    default: ppStatusText.SetLocalizedText("<color=red>-</color>"); break;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Passes one of three frames to action in turn, waiting the given number of seconds (0.33
        /// by default) between them, and never ends on its own.
        /// </summary>
        public static IEnumerator CoSetArrow(UnityEngine.Events.UnityAction<string> action, float seconds = 0.33f)
        {
            var arrows = new string[] { ">--", "->-", "-->" };
            var phase = 0;

            while (true)
            {
                action.Invoke(arrows[phase]);
                // Mathf.Repeat wraps the phase, so 2 + 1 = 3 becomes 0 and the frames cycle.
                phase = (int)Mathf.Repeat(phase + 1, arrows.Length);
                yield return new WaitForSeconds(seconds);
            }
        }

        private avs_net_in4_addr GetNtpServer()
        {
            // The address starts zeroed, so if SntpGetAddr leaves it unset, ToString prints it as
            // "-".
            avs_net_in4_addr addr = default;
            CYNEBEX.Avs.SntpGetAddr(ref addr);
            return addr;
        }

        private string ToString(avs_net_in4_addr addr)
        {
            var b = addr.addr8.All(v => v == 0);
            return b ? "-" : string.Join(".", addr.addr8);
        }

        private string ToString(avs_net_in4_addr[] addrs)
        {
            // Only the first address in the array is shown, and an empty array gives "-".
            if (addrs.Length > 0)
                return ToString(addrs[0]);
            return "-";
        }

        private string ToString(avs_net_mac_addr[] addrs)
        {
            // With no adapter entry, a placeholder keeps the MAC layout. Otherwise each byte of
            // the first entry becomes two uppercase hex digits, so 0x0A, 0x1B, and so on gives
            // "0A:1B:...".
            if (addrs.Length <= 0)
                return "--:--:--:--:--:--";

            var mac = addrs[0].mac_addr;
            return string.Join(":", mac.Select(b => $"{b:X2}"));
        }

        /// <summary>
        /// Tracks one keepalive target. The constructor records its send and receive counters as a
        /// baseline. Update then pings, rereads the status and shows the counts since that
        /// baseline.
        /// </summary>
        public class ConnectionDisp
        {
            public bool IsConnect { get; private set; }

            private readonly Text pathText;
            private readonly Text pointText;
            private readonly Text pingText;
            private readonly int keepalive;
            private readonly uint startSendCtr;
            private readonly uint startRecvCtr;

            public ConnectionDisp(Text pathText, Text pointText, Text pingText, int keepalive)
            {
                this.pathText = pathText;
                this.pointText = pointText;
                this.pingText = pingText;
                this.keepalive = keepalive;
                KEEPALIVE_STATUS status = default;
                KeepaliveGetStatus(keepalive, ref status);
                startSendCtr = status.send_ctr;
                startRecvCtr = status.recv_ctr;
            }

            /// <summary>Keepaliveデータを更新し、UIを更新する</summary>
            public void Update(string arrow)
            {
                KEEPALIVE_STATUS status = default;
                // Only a positive handle is pinged. Otherwise the path is drawn as disconnected
                // with 0 / 0.
                if (keepalive > 0)
                {
                    KeepalivePing(keepalive);
                    KeepaliveGetStatus(keepalive, ref status);
                    // Any status value other than the default counts as connected.
                    IsConnect = status.status != default;
                    SetText(IsConnect, status.send_ctr - startSendCtr, status.recv_ctr - startRecvCtr, arrow);
                }
                else
                {
                    IsConnect = false;
                    SetText(IsConnect, 0, 0, arrow);
                }
            }

            private void SetText(bool isConnecting, uint pingSendCount, uint pingSuccessCount, string arrow)
            {
                if (isConnecting)
                {
                    pathText.text = $"<color=lime>{arrow}</color>";
                    pointText.color = Color.green;
                }
                else
                {
                    pathText.text = "<color=red>---</color>";
                    pointText.color = Color.red;
                }
                // The zero check avoids dividing by zero before any ping has been sent. For
                // example, 3 received out of 4 sent gives 0.75, which P0 formats as a whole
                // percentage, so the line reads like "3 / 4 (75%)".
                var successRate = pingSendCount == 0 ? 0f : 1.0f * pingSuccessCount / pingSendCount;
                pingText.text = $"{pingSuccessCount} / {pingSendCount} ({successRate:P0})";
            }
        }

        /// <summary>
        /// Reads the machine's DNS domain name through the Win32 GetNetworkParams call.
        /// </summary>
        public class DomainName
        {
            [DllImport("iphlpapi.dll", CharSet = CharSet.Ansi)]
            private static extern uint GetNetworkParams(IntPtr pFixedInfo, ref uint pBufOutLen);

            private static readonly uint ERROR_SUCCESS = 0;
            const int MAX_HOSTNAME_LEN = 128;
            const int MAX_DOMAIN_NAME_LEN = 128;
            const int MAX_SCOPE_ID_LEN = 256;
            /// <summary>
            /// The fields follow the native FIXED_INFO layout in order and size, because
            /// Marshal.PtrToStructure reads the buffer sequentially. The lengths with +4 match the
            /// sizes of the native character arrays.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            struct FIXED_INFO
            {
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_HOSTNAME_LEN + 4)]
                public string HostName;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_HOSTNAME_LEN + 4)]
                public string DomainName;
                public IntPtr CurrentDnsServer;
                public IP_ADDR_STRING DnsServerList;
                public uint NodeType;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_SCOPE_ID_LEN + 4)]
                public string ScopeId;
                public uint EnableRouting;
                public uint EnableProxy;
                public uint EnableDns;
            }

            [StructLayout(LayoutKind.Sequential)]
            struct IP_ADDRESS_STRING
            {
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
                public string String;
            }

            [StructLayout(LayoutKind.Sequential)]
            struct IP_MASK_STRING
            {
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
                public string String;
            }

            [StructLayout(LayoutKind.Sequential)]
            struct IP_ADDR_STRING
            {
                public IntPtr Next;
                public IP_ADDRESS_STRING IpAddress;
                public IP_MASK_STRING IpMask;
                public uint Context;
            }

            public static string Get()
            {
                var name = "-";
                // The buffer is fixed at 1024 bytes. If the call reports anything but success, for
                // example because it needs more room, the name stays "-". The buffer is freed on
                // both paths.
                uint outLen = 1024;
                var buf = Marshal.AllocHGlobal((int)outLen);
                if (GetNetworkParams(buf, ref outLen) == ERROR_SUCCESS)
                {
                    var fixedInfo = (FIXED_INFO)Marshal.PtrToStructure(buf, typeof(FIXED_INFO));
                    name = fixedInfo.DomainName;
                }
                Marshal.FreeHGlobal(buf);
                return name;
            }
        }

    }
}
