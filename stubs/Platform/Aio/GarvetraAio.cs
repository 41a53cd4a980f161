// Stand-in for the cabinet I/O board library (Garvetra.Aio): a board that is always present and ready, holds what is set (lamps, LEDs, coin blocker, counters, amp, watchdog) and reports its inputs off (stick at rest).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Garvetra.Aio
{
	/// <summary>Firmware-write context; the board's firmware is already current, so a write completes at once.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public partial struct AIO_IOB2_BI2X_WRFIRM
	{
		public int port;
		public int iob;
		public int state;
	}

	/// <summary>The serial link to the board.</summary>
	public partial class aioSciComm
	{
		public int Port { get; }
		public bool IsOpen { get; private set; } = true;
		public aioSciComm(int port) { Port = port; }
		public void Destroy() => IsOpen = false;
	}

	public static unsafe partial class aioIob2Bi2x
	{
		public enum WF_IOB { X2 = 0 }
		const int WF_COMPLETED = 1, WF_ERROR = -1;

		public static aioSciComm OpenSciUsbCdc(int port) => new aioSciComm(port);

		public static AIO_IOB2_BI2X_WRFIRM* CreateWriteFirmContext(int port, WF_IOB iob)
		{
			var p = (AIO_IOB2_BI2X_WRFIRM*)NativeMemory.AllocZeroed((nuint)sizeof(AIO_IOB2_BI2X_WRFIRM));
			p->port = port;
			p->iob = (int)iob;
			p->state = WF_COMPLETED;
			return p;
		}
		public static int WriteFirmGetState(AIO_IOB2_BI2X_WRFIRM* fw) => fw == null ? WF_ERROR : fw->state;
		public static bool WriteFirmIsError(int state) => state < 0;
		public static bool WriteFirmIsCompleted(int state) => state == WF_COMPLETED;
		public static void DestroyWriteFirmContext(AIO_IOB2_BI2X_WRFIRM* fw) { if (fw != null) NativeMemory.Free(fw); }
	}

	public partial class aioNMgrIob
	{
		[Flags] public enum MODEFLAG { NONE = 0 }
		protected const int STATE_IDLE = 0, STATE_READY = 1, STATE_ERROR = -1;
		protected int m_State = STATE_IDLE;
		public int GetState() => m_State;
		public bool IsError(int state) => state < 0;
		public bool IsReady(int state) => state == STATE_READY;
		public void Destroy() => m_State = STATE_IDLE;
	}

	/// <summary>The node manager: once managing, the board answers and is ready.</summary>
	public partial class aioNMgrIob2 : aioNMgrIob
	{
		public aioSciComm Comm { get; private set; }
		public MODEFLAG Mode { get; private set; }
		public static aioNMgrIob2 Create(aioSciComm comm, MODEFLAG mode) =>
			comm == null || !comm.IsOpen ? null : new aioNMgrIob2 { Comm = comm, Mode = mode };
		public void BeginManage() => m_State = Comm.IsOpen ? STATE_READY : STATE_ERROR;
	}

	/// <summary>A node controller: ready when its manager is.</summary>
	public partial class aioNodeCtl
	{
		internal static readonly List<aioNodeCtl> s_Nodes = new List<aioNodeCtl>();
		protected aioNMgrIob2 m_Mgr;
		bool m_Destroyed;

		/// <summary>Polls every board once: each node takes in a fresh input report.</summary>
		public static void UpdateDevicesStatus()
		{
			lock (s_Nodes) foreach (var n in s_Nodes) n.Poll();
		}
		protected virtual void Poll() { }

		public int GetState() => m_Destroyed || m_Mgr == null ? -1 : m_Mgr.GetState();
		public bool IsError(int state) => state < 0;
		public bool IsReady(int state) => state == 1;
		public void Destroy()
		{
			m_Destroyed = true;
			lock (s_Nodes) s_Nodes.Remove(this);
		}
	}

	public partial class aioIob2Bi2xAC1 : aioNodeCtl
	{
		[Flags] public enum IORESET : uint { CNT = 1, STS = 2 }

		public partial struct FIRM_INFO { public char[] PCode; public ushort Version; }
		public partial struct NODE_INFO { public FIRM_INFO FirmInfo; }
		public partial struct INPUT { public uint DevIoCounter; public byte bCoinJam, bExIoAErr, bExIoBErr; }
		public partial struct DEV_STATUS { public INPUT Input; }

		public NODE_INFO m_NodeInfo;
		public DEV_STATUS m_DevStatus;
		public byte WatchDogTimer { get; private set; }

		/// <summary>Input reports received from the board so far (each poll brings one).</summary>
		protected uint m_Reports;

		protected void Attach(aioNMgrIob2 mgr)
		{
			m_Mgr = mgr;
			lock (s_Nodes) s_Nodes.Add(this);
		}
		protected override void Poll() => m_Reports++;

		public void GetNodeInfo() => m_NodeInfo.FirmInfo = new FIRM_INFO { PCode = "IOB2".ToCharArray(), Version = 1 };
		public virtual void GetDeviceStatus() => m_DevStatus.Input.DevIoCounter = m_Reports;
		public void SetWatchDogTimer(byte value) => WatchDogTimer = value;
		/// <summary>Clears the counters (CNT) and the error/jam status (STS); all outputs turn off.</summary>
		public virtual void IoReset(IORESET what)
		{
			if ((what & IORESET.STS) != 0) { m_DevStatus.Input.bCoinJam = 0; m_DevStatus.Input.bExIoAErr = 0; m_DevStatus.Input.bExIoBErr = 0; }
		}
	}

	/// <summary>Outputs shared by both cabinet boards: coin blocker, coin counter, amp.</summary>
	public partial class aioIob2Bi2xAC1
	{
		public readonly Dictionary<int, bool> CoinBlocker = new Dictionary<int, bool>();
		public readonly Dictionary<int, uint> Counter = new Dictionary<int, uint>();
		public readonly Dictionary<int, uint> AmpVolume = new Dictionary<int, uint>();
		protected void Blocker(int slot, bool close) => CoinBlocker[slot] = close;
		protected void Count(int counter, uint add) => Counter[counter] = (Counter.TryGetValue(counter, out var v) ? v : 0) + add;
		protected void Amp(int ch, uint volume) => AmpVolume[ch] = volume;
		protected void ClearOutputs(IORESET what)
		{
			CoinBlocker.Clear();
			if ((what & IORESET.CNT) != 0) Counter.Clear();
		}
	}

	public partial class aioIob2Bi2xUJK : aioIob2Bi2xAC1
	{
		public enum SLOT { A = 0, B = 1 }
		public enum COUNTER { A = 0, B = 1 }
		public enum AMP { CHANNEL0 = 0, CHANNEL1 = 1 }

		public new partial struct INPUT
		{
			public uint DevIoCounter;
			public byte bTest, bService, bCoinSw, bTrigger, bSkillBtn, bButton1, bButton2, bButton3, bHPDetect;
			public byte bCoinJam, bExIoAErr, bExIoBErr, CoinCount;
			public ushort StickX, StickY;
		}
		public new partial struct DEV_STATUS { public INPUT Input; }
		public new DEV_STATUS m_DevStatus = new DEV_STATUS { Input = new INPUT { StickX = 0x8000, StickY = 0x8000, bHPDetect = 1 } };
		public bool SkillButtonLamp { get; private set; }

		public static aioIob2Bi2xUJK Create(aioNMgrIob2 mgr, int node)
		{
			if (mgr == null) return null;
			var n = new aioIob2Bi2xUJK();
			n.Attach(mgr);
			return n;
		}
		public override void GetDeviceStatus()
		{
			base.GetDeviceStatus();
			m_DevStatus.Input.DevIoCounter = m_Reports;
		}
		public override void IoReset(IORESET what)
		{
			base.IoReset(what);
			ClearOutputs(what);
			SkillButtonLamp = false;
			if ((what & IORESET.STS) != 0) { m_DevStatus.Input.bCoinJam = 0; m_DevStatus.Input.bExIoAErr = 0; m_DevStatus.Input.bExIoBErr = 0; }
			if ((what & IORESET.CNT) != 0) m_DevStatus.Input.CoinCount = 0;
		}
		public void ControlCoinBlocker(SLOT slot, bool close) => Blocker((int)slot, close);
		public void AddCounter(COUNTER counter, uint add) => Count((int)counter, add);
		public void SetAmpVolume(AMP ch, uint volume) => Amp((int)ch, volume);
		public void SetSkillButtonLamp(bool on) => SkillButtonLamp = on;
	}

	public partial class aioIob2Bi2xTBS : aioIob2Bi2xAC1
	{
		public enum SLOT { A = 0, B = 1 }
		public enum COUNTER { A = 0, B = 1 }
		public enum AMP { CHANNEL0 = 0, CHANNEL1 = 1 }
		public enum TAPELED { tapeTopPanel = 0, tapeSidePanel = 1 }

		public new partial struct INPUT
		{
			public uint DevIoCounter;
			public byte bTest, bService, bCoinSw, bTrigger1, bButton0, bButton1, bButton2, bButton3, bHPDetect;
			public byte bCoinJam, bExIoAErr, bExIoBErr, CoinCount;
			public ushort StickX, StickY;
		}
		public new partial struct DEV_STATUS { public INPUT Input; }
		public new DEV_STATUS m_DevStatus = new DEV_STATUS { Input = new INPUT { StickX = 0x8000, StickY = 0x8000 } };
		public bool Button0Lamp { get; private set; }
		public bool IrLed { get; private set; }
		public uint IccrLed { get; private set; }
		public readonly Dictionary<TAPELED, byte[]> TapeLed = new Dictionary<TAPELED, byte[]>();

		public static aioIob2Bi2xTBS Create(aioNMgrIob2 mgr, int node)
		{
			if (mgr == null) return null;
			var n = new aioIob2Bi2xTBS();
			n.Attach(mgr);
			return n;
		}
		public override void GetDeviceStatus()
		{
			base.GetDeviceStatus();
			m_DevStatus.Input.DevIoCounter = m_Reports;
		}
		public override void IoReset(IORESET what)
		{
			base.IoReset(what);
			ClearOutputs(what);
			Button0Lamp = false; IccrLed = 0; TapeLed.Clear();
			if ((what & IORESET.STS) != 0) { m_DevStatus.Input.bCoinJam = 0; m_DevStatus.Input.bExIoAErr = 0; m_DevStatus.Input.bExIoBErr = 0; }
			if ((what & IORESET.CNT) != 0) m_DevStatus.Input.CoinCount = 0;
		}
		public void ControlCoinBlocker(SLOT slot, bool close) => Blocker((int)slot, close);
		public void AddCounter(COUNTER counter, uint add) => Count((int)counter, add);
		public void SetAmpVolume(AMP ch, uint volume) => Amp((int)ch, volume);
		public void SetButton0Lamp(bool on) => Button0Lamp = on;
		public void SetIrLed(bool on) => IrLed = on;
		public void SetIccrLed(uint rgb) => IccrLed = rgb;
		public void SetTapeLedData(TAPELED tape, byte[] data) => TapeLed[tape] = (byte[])data.Clone();
	}
}
