/*
 * Collects relative motion from one raw-input device, mouse or HID. It replaces the window
 * procedure of each window in this process whose title contains a given string, registers those
 * windows for raw mouse and gamepad input, and keeps WM_INPUT packets from the device whose name
 * contains deviceId. WindowHookProc parses each packet, and AddEvent appends a motion vector to
 * s_DataBack under s_Lock. Each Update call swaps the two lists and sums the swapped-in one into
 * s_SumData, which Get returns. SetupMain must succeed before any data arrives, and Dispose undoes
 * the registration and the window-procedure replacement. All state is static, so every instance
 * shares it.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Collections.Generic;

public class Trackball : IDisposable
{
	/// <summary>
	/// When true, AddEvent swaps the mouse axes, and for HID it swaps and negates them.
	/// </summary>
	static bool s_Rotate = false;
    /// <summary>
    /// Guards the list swap in Update against appends from AddEvent.
    /// </summary>
    static System.Object s_Lock = new System.Object();
	static IntPtr s_TargetDevice = IntPtr.Zero;
    /// <summary>
    /// Holds the events gathered before the last Update, while s_DataBack collects new ones. The
    /// two lists trade roles on every Update.
    /// </summary>
    static List<IntVector2> s_Data = new List<IntVector2>();
    static List<IntVector2> s_DataBack = new List<IntVector2>();
    static IntVector2 s_SumData;
    static IntPtr s_RawHeader = IntPtr.Zero;
    /// <summary>
    /// Native buffer for a whole raw-input packet. s_RawDataSize records its byte size, and
    /// WindowHookProc only ever grows it.
    /// </summary>
    static IntPtr s_RawData = IntPtr.Zero;
    static UInt32 s_RawDataSize = 0;
    /// <summary>
    /// Last reported mouse position, which turns absolute mouse reports into deltas.
    /// </summary>
    static IntVector2 s_Prev;
    /// <summary>
    /// Maps each replaced window to its previous procedure, so messages can be forwarded to it and
    /// Dispose can put it back.
    /// </summary>
    static readonly Dictionary<IntPtr, WindowFunc> s_WomdowMessage = new Dictionary<IntPtr, WindowFunc>();
    class WindowFunc
    {
        public IntPtr ptr;
        public NativeMethods.WindowProc proc;
    }
    static NativeMethods.WindowProc s_WindowProcDelegate;
    private IntPtr m_hHook = IntPtr.Zero;
    private IntPtr m_hHook2 = IntPtr.Zero;

    public struct IntVector2
    {
        public int x;
        public int y;
        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
        public static IntVector2 operator +(IntVector2 v1, IntVector2 v2)
        {
            return (new IntVector2(v1.x + v2.x, v1.y + v2.y));
        }
        public override string ToString()
        {
            return string.Format("({0},{1})", x, y);
        }
    }

    public IntVector2[] GetList()
    {
        return s_Data.ToArray();
    }

    /// <summary>
    /// Sum of the events counted by the last Update. For example, events (3,-1) and (2,4) give
    /// (5,3).
    /// </summary>
    public IntVector2 Get()
    {
        return s_SumData;
    }
    

    /// <summary>
    /// Swaps the lists so that s_Data holds everything appended since the previous call. It then
    /// clears the old list, which becomes the new back buffer, so each event is summed by exactly
    /// one Update.
    /// </summary>
    public void Update()
    {
        lock (s_Lock)
        {
            List<IntVector2> bk = s_DataBack;
            s_DataBack = s_Data;
            s_Data = bk;

            s_SumData.x = 0;
            s_SumData.y = 0;
            foreach (var s in s_Data)
            {
                s_SumData.x += s.x;
                s_SumData.y += s.y;
            }
            s_DataBack.Clear();
        }
    }
    public void OnApplicationFocus( bool hasFocus ) {
    }


    /// <summary>
    /// Names the SetupMain step that failed; Unknown marks an exception.
    /// </summary>
    public enum Error
    {
        None,
        GetRawInputDeviceList1,
        GetRawInputDeviceList2,
        TargetNotFound,
        RegisterRawInputDevices,
        AllocHGlobal,
        Unknown,
    }


    /// <summary>
    /// Turns any exception from SetupMain into Error.Unknown together with the exception. On a
    /// normal return the exception is null.
    /// </summary>
    public ( Error, Exception ) Setup( string deviceId, bool rotate, string windowName) {
		try {
			return (SetupMain(deviceId, rotate, windowName), null);
		}catch(Exception e) {
			return (Error.Unknown, e);
		}
	}

	/// <summary>
	/// Three steps run in order: find the target device, replace the procedures of the matching
	/// windows and register them for raw input, then allocate the packet buffer. An early error
	/// return leaves earlier steps in effect.
	/// </summary>
	public Error SetupMain( string deviceId, bool rotate, string windowName)
	{
		s_Rotate = rotate;
		UnityEngine.Debug.Log(string.Format("Trackball rotate:{0}", rotate));

		UInt32 numDev;
		// The first call passes no array and only fetches the device count. uint.MaxValue is the
		// failure result of the call.
		if (NativeMethods.GetRawInputDeviceList(null, out numDev, (UInt32)Marshal.SizeOf(typeof(NativeMethods.RAWINPUTDEVICELIST))) == uint.MaxValue)
		{
			return Error.GetRawInputDeviceList1;
		}
		var deciList = new NativeMethods.RAWINPUTDEVICELIST[numDev];
		if (NativeMethods.GetRawInputDeviceList(deciList, out numDev, (UInt32)Marshal.SizeOf(typeof(NativeMethods.RAWINPUTDEVICELIST))) == uint.MaxValue)
		{
			return Error.GetRawInputDeviceList2;
		}
		// strSize is passed by reference and may be changed by the call, so it is reset to the
		// buffer's character count before each device is queried.
		UInt32 strSize = 1024;
		var lpBufferName = Marshal.AllocHGlobal((int)strSize * 2);
		foreach (var device in deciList)
		{
			strSize = 1024;
			var getInfoCode = NativeMethods.GetRawInputDeviceInfo(device.hDevice, 0x20000007, lpBufferName, ref strSize);
			if (getInfoCode >= 0)
			{
                string s = Marshal.PtrToStringAuto(lpBufferName);
				// Plain substring match: the first device whose name string contains deviceId
				// becomes the target.
				if (s.IndexOf(deviceId) >= 0)
				{
					s_TargetDevice = device.hDevice;
					break;
				}
			}
			UnityEngine.Debug.Log(string.Format("hDevice:{0} dwType:{1}", device.hDevice, device.dwType));
		}
		// Reached on both the break and the full loop, so the name buffer is always freed.
		Marshal.FreeHGlobal(lpBufferName);
		if (s_TargetDevice == System.IntPtr.Zero) {
			return Error.TargetNotFound;
		}

        // Only windows owned by this process are returned, and only those whose title contains
        // windowName are hooked.
        IntPtr[] hwndList = Trackball.EnumWindow.GetWindowHandle();
        // One delegate is shared by every replaced window. A static field keeps a managed
        // reference to it, so its lifetime is not tied to this object.
        s_WindowProcDelegate = new NativeMethods.WindowProc(WindowHookProc);
        IntPtr funcPtr = Marshal.GetFunctionPointerForDelegate(s_WindowProcDelegate);
        for (int i = 0; i < hwndList.Length; i++)
        {
            string s = GetTile(hwndList[i]);
            if (s.IndexOf(windowName) >= 0) {
                WindowFunc ff = new WindowFunc();
                // SetWindowLongPtr returns the procedure it replaced. That pointer is kept so
                // messages can be chained to it and restored later.
                ff.ptr = NativeMethods.SetWindowLongPtr(hwndList[i], NativeMethods.GWLP_WNDPROC, funcPtr);
                if (ff.ptr != IntPtr.Zero) {
                    ff.proc = Marshal.GetDelegateForFunctionPointer<NativeMethods.WindowProc>(ff.ptr);
                    UnityEngine.Debug.Log(string.Format("WindowProc hwnd:{0} title:{1} proc:{2} func:{3}", hwndList[i], s, ff.proc, funcPtr));
                    s_WomdowMessage.Add(hwndList[i], ff);
                }else {
                    UnityEngine.Debug.LogWarning(string.Format("WindowProc is null hwnd:{0} title:{1}", hwndList[i], GetTile(hwndList[i])));
                    ff.proc = null;
                }
                // Mouse and gamepad usages are both registered, with this window as target and the
                // input-sink flag. This lets the window get WM_INPUT while in the background.
                NativeMethods.RAWINPUTDEVICE[] rid = new NativeMethods.RAWINPUTDEVICE[2];
                rid[0].usUsagePage = NativeMethods.HID_USAGE_PAGE_GENERIC;
                rid[0].usUsage = NativeMethods.HID_USAGE_GENERIC_MOUSE;
                rid[0].dwFlags = NativeMethods.RIDEV_EXINPUTSINK;
                rid[0].hwndTarget = hwndList[i];
                rid[1].usUsagePage = NativeMethods.HID_USAGE_PAGE_GENERIC;
                rid[1].usUsage = NativeMethods.HID_USAGE_GENERIC_GAMEPAD;
                rid[1].dwFlags = NativeMethods.RIDEV_EXINPUTSINK;
                rid[1].hwndTarget = hwndList[i];
                if (NativeMethods.RegisterRawInputDevices(rid, 2, (UInt32)Marshal.SizeOf(typeof(NativeMethods.RAWINPUTDEVICE))) == 0)
                {
                    UnityEngine.Debug.LogError(string.Format("RegisterRawInputDevices {0} {1} {2} ", i, Marshal.GetLastWin32Error(), NativeMethods.GetLastErrorMessage()));
                    // Returning here leaves windows hooked so far in s_WomdowMessage, so Dispose
                    // can still restore them. s_RawData stays unallocated.
                    return Error.RegisterRawInputDevices;
                }
            }

        }
        // s_RawDataSize stays 0 after this, so the first packet from the target frees this buffer
        // and allocates one of exactly header.dwSize bytes.
        s_RawData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeMethods.RAWINPUT)));
        if (s_RawData == IntPtr.Zero) {
            return Error.AllocHGlobal;
        }
        return Error.None;
    }

    /// <summary>
    /// Reads a WM_INPUT packet in two passes. First it reads a header-sized piece to check the
    /// device and the packet size. Only for the target device does it read the full packet into
    /// s_RawData, then pass it to AddEvent. Every message, WM_INPUT included, then goes on to the
    /// stored previous procedure.
    /// </summary>
    [AOT.MonoPInvokeCallbackAttribute(typeof(NativeMethods.WindowProc))]
    static IntPtr WindowHookProc(IntPtr HWND, uint uMsg, UIntPtr wParam, IntPtr lParam)
    {
        if (uMsg == NativeMethods.WM_INPUT) {
            UInt32 sizeof_RAWINPUTHEADER = (UInt32)Marshal.SizeOf(typeof(NativeMethods.RAWINPUTHEADER));
            // The header buffer is allocated once on first use and kept until Dispose.
            if (s_RawHeader == IntPtr.Zero) {
                s_RawHeader = Marshal.AllocHGlobal((int)sizeof_RAWINPUTHEADER);
            }
            if (s_RawHeader != IntPtr.Zero) {
                UInt32 size = sizeof_RAWINPUTHEADER;
                UInt32 retc = NativeMethods.GetRawInputData(lParam, 0x10000005, s_RawHeader, ref size, sizeof_RAWINPUTHEADER);
                if (retc != uint.MaxValue) {
                    var header = Marshal.PtrToStructure<NativeMethods.RAWINPUTHEADER>(s_RawHeader);
                    if (header.hDevice == s_TargetDevice) {
                        // The buffer only grows. For example, with a 40-byte buffer a 48-byte
                        // packet causes a free and a 48-byte allocation, and later smaller packets
                        // reuse it.
                        if (s_RawDataSize < header.dwSize) {
                            if (s_RawData != IntPtr.Zero) {
                                Marshal.FreeHGlobal(s_RawData);
                            }
                            s_RawData = Marshal.AllocHGlobal((int)header.dwSize);
                            s_RawDataSize = header.dwSize;
                        }

                        if (s_RawData != IntPtr.Zero) {
                            size = header.dwSize;
                            retc = NativeMethods.GetRawInputData(lParam, 0x10000003, s_RawData, ref size, sizeof_RAWINPUTHEADER);
                            if (retc == uint.MaxValue) {
                                UnityEngine.Debug.Log("size error " + retc.ToString() + "  " + size.ToString());
                            }
                            else {
                                var data = Marshal.PtrToStructure<NativeMethods.RAWINPUT>(s_RawData);
                                if (data.header.dwType == NativeMethods.RIM_TYPEHID) {
                                    // The HID size is read at offset 24, where the raw body
                                    // starts. That many report bytes are copied from offset 24 +
                                    // 8, after the size and count fields, as the RAWHID layout
                                    // cannot map them.
                                    data.hid.dwSizeHid = (uint)Marshal.ReadInt32(s_RawData, 24);
                                    data.hid.bRawData = new byte[data.hid.dwSizeHid];
                                    for (int i = 0; i < data.hid.dwSizeHid; i++) {
                                        data.hid.bRawData[i] = Marshal.ReadByte(s_RawData + 24 + 8 + i);
                                    }
                                }
                                else if (data.header.dwType == NativeMethods.RIM_TYPEMOUSE) {
                                    // Offset 36 is 24 plus lLastX's offset of 12 inside RAWMOUSE.
                                    data.mouse.lLastX = Marshal.ReadInt32(s_RawData, 36);
                                }
                                
                                if (data.header.hDevice == s_TargetDevice) {
                                    AddEvent(data);
                                }
                            }
                        }
                    }
                }
            }
        }
        // Chaining keeps the window's normal handling. A window with no stored procedure gets zero
        // for every message.
        if (s_WomdowMessage.ContainsKey(HWND) && s_WomdowMessage[HWND].proc != null) {
            return s_WomdowMessage[HWND].proc(HWND, uMsg, wParam, lParam);
        }
        else {
            return IntPtr.Zero;
        }
    }

    /// <summary>
    /// Logs the message number of each CWPSTRUCT, prefixed with "!" when nCode is not HC_ACTION,
    /// then passes the call to the next hook.
    /// </summary>
    [AOT.MonoPInvokeCallbackAttribute(typeof(NativeMethods.WindowProc))]
    static IntPtr WindowHookProc2(int nCode, UIntPtr wParam, IntPtr lParam)
    {
        if (nCode == NativeMethods.HC_ACTION) {
            var cwp = Marshal.PtrToStructure<NativeMethods.CWPSTRUCT>(lParam);
            UnityEngine.Debug.Log(string.Format("{0}", cwp.message));
        }else {
            var cwp = Marshal.PtrToStructure<NativeMethods.CWPSTRUCT>(lParam);
            UnityEngine.Debug.Log(string.Format("!{0}", cwp.message));
        }
        return NativeMethods.CallNextHookEx(IntPtr.Zero, nCode, wParam, lParam);
    }

    /// <summary>
    /// Turns one packet into one motion vector and stores the raw values in s_Prev. When bit 0 of
    /// usFlags is set, lLastX and lLastY are treated as positions and the vector is s_Prev minus
    /// the new position. For example, s_Prev (100,50) and position (90,55) give (10,-5).
    /// </summary>
    static void AddEvent( NativeMethods.RAWINPUT data ) {
        if ( data.header.dwType == NativeMethods.RIM_TYPEMOUSE ) {
            IntVector2 v;
            int x;
            int y;
            if ( ( data.mouse.usFlags & 0x0001 ) != 0 ) {
                x = s_Prev.x - data.mouse.lLastX;
                y = s_Prev.y - data.mouse.lLastY;
            }
            else {
                x = data.mouse.lLastX;
                y = data.mouse.lLastY;
            }
            if ( s_Rotate ) {
                v = new IntVector2( y, x );
            }
            else {
                v = new IntVector2( x, y );
            }
            lock ( s_Lock ) {
                s_DataBack.Add( v );
            }
            s_Prev.x = data.mouse.lLastX;
            s_Prev.y = data.mouse.lLastY;
        }
        else if ( data.header.dwType == NativeMethods.RIM_TYPEHID ) {
            // Report bytes 2 and 3 are signed. With bytes 0x05 and 0xFE, the result is (5,2)
            // unrotated and (2,-5) rotated. In an unchecked context a byte of -128 stays -128 when
            // negated.
            sbyte x;
            sbyte y;
            if ( s_Rotate ) {
                x = ( sbyte ) - ( sbyte ) data.hid.bRawData[ 3 ];
                y = ( sbyte ) - ( sbyte ) data.hid.bRawData[ 2 ];
            }
            else {
                x = ( sbyte ) data.hid.bRawData[ 2 ];
                y = ( sbyte ) - ( sbyte ) data.hid.bRawData[ 3 ];
            }
            IntVector2 v = new IntVector2( x, y );
            lock ( s_Lock ) {
                s_DataBack.Add( v );
            }
            s_Prev.x = x;
            s_Prev.y = y;
        }
    }
    /// <summary>
    /// Enumerates top-level windows and keeps those owned by this process. The static list is
    /// locked so that concurrent callers do not mix their results.
    /// </summary>
    public static class EnumWindow
    {
        static List<IntPtr> s_EnumHwnd = new List<IntPtr>();

        public static IntPtr[] GetWindowHandle()
        {
            int processId = Process.GetCurrentProcess().Id;
            UnityEngine.Debug.Log(string.Format("processId:{0}", processId));
            lock (s_EnumHwnd) {
                s_EnumHwnd.Clear();
                NativeMethods.EnumWindows(EnumWindows, (IntPtr)processId);
                return s_EnumHwnd.ToArray();
            }
        }

        [AOT.MonoPInvokeCallbackAttribute(typeof(NativeMethods.EnumWindowsProc))]
        static int EnumWindows(IntPtr hwnd, IntPtr lParam)
        {
            // lParam carries the process id passed to EnumWindows.
            int id = unchecked((int)lParam.ToInt64());
                NativeMethods.GetWindowThreadProcessId(hwnd, out int pid);
                if ( pid == id)
                {
                    UnityEngine.Debug.Log(string.Format("HWND:{0} pid:{1} title:{2}", hwnd, pid, GetTile(hwnd)));
                    s_EnumHwnd.Add(hwnd);
                }
            // A nonzero return keeps enumeration going, so all windows are visited.
            return -1;
        }
    }

    /// <summary>
    /// Returns a window's title. 2048 bytes hold the 1024 UTF-16 characters that GetWindowText is
    /// allowed to write.
    /// </summary>
    public static string GetTile(IntPtr hwnd)
    {
        var p = Marshal.AllocHGlobal(2048);
        NativeMethods.GetWindowText(hwnd, p, 1024);
        var s = Marshal.PtrToStringUni(p);
        Marshal.FreeHGlobal(p);
        return s;
    }

    #region IDisposable Support
    bool disposedValue = false;
    /// <summary>
    /// Removes both raw-input registrations, puts back every stored window procedure and frees both
    /// native buffers. disposedValue is per instance, but the state it clears is static and shared
    /// by all instances.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            UnityEngine.Debug.Log("dispose");
            NativeMethods.RAWINPUTDEVICE[] rid = new NativeMethods.RAWINPUTDEVICE[2];
            rid[0].usUsagePage = NativeMethods.HID_USAGE_PAGE_GENERIC;
            rid[0].usUsage = NativeMethods.HID_USAGE_GENERIC_MOUSE;
            rid[0].dwFlags = NativeMethods.RIDEV_REMOVE;
            rid[0].hwndTarget = IntPtr.Zero;
            rid[1].usUsagePage = NativeMethods.HID_USAGE_PAGE_GENERIC;
            rid[1].usUsage = NativeMethods.HID_USAGE_GENERIC_GAMEPAD;
            rid[1].dwFlags = NativeMethods.RIDEV_REMOVE;
            rid[1].hwndTarget = IntPtr.Zero;
            NativeMethods.RegisterRawInputDevices(rid, 2, (UInt32)Marshal.SizeOf(typeof(NativeMethods.RAWINPUTDEVICE)));
            foreach (var s in s_WomdowMessage)
            {
                var f2 = NativeMethods.SetWindowLongPtr(s.Key, NativeMethods.GWLP_WNDPROC, s.Value.ptr);
                UnityEngine.Debug.Log(string.Format("HWND:{0} restore:{1}", s.Key, f2));
            }
            s_WomdowMessage.Clear();
            if (s_RawData != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(s_RawData);
                s_RawData = IntPtr.Zero;
            }
            if (s_RawHeader != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(s_RawHeader);
                s_RawHeader = IntPtr.Zero;
            }
            disposedValue = true;
        }
        
    }

    public void Dispose()
    {
        Dispose(true);
    }
    #endregion


    /// <summary>
    /// P/Invoke declarations and struct layouts for the Win32 raw-input, window and hook calls used
    /// above.
    /// </summary>
    public static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct CWPSTRUCT {
            public IntPtr lParam;
            public UIntPtr wParam;
            public uint message;
            public IntPtr hwnd;
        }

        public const uint FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;
        /// <summary>
        /// Index passed to SetWindowLongPtr to replace a window's procedure.
        /// </summary>
        public const int GWLP_WNDPROC = -4;

        public const ushort HID_USAGE_PAGE_GENERIC = 0x01;
        public const ushort HID_USAGE_GENERIC_MOUSE = 0x02;
        public const ushort HID_USAGE_GENERIC_GAMEPAD = 0x05;
        public const uint RIDEV_REMOVE = 0x00000001;
        public const uint RIDEV_EXINPUTSINK = 0x00001000;

        public const uint WM_INPUT = 0x00FF;

        

        public const uint RIM_TYPEMOUSE = 0;
        public const uint RIM_TYPEKEYBOARD = 1;
        public const uint RIM_TYPEHID = 2;

        public const int WH_CALLWNDPROC = 4;
        public const int HC_ACTION = 0;
        public delegate IntPtr CallWndProc( int nCode, UIntPtr wParam, IntPtr lParam );

        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct RAWINPUTDEVICE
        {
            public ushort usUsagePage;
            public ushort usUsage;
            public UInt32 dwFlags;
            public IntPtr hwndTarget;
        }

        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct RAWINPUTDEVICELIST
        {
            public IntPtr hDevice;
            public uint dwType;
        }
        /// <summary>
        /// 24 bytes on a 64-bit process: two 32-bit fields and two pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 8)]
        public struct RAWINPUTHEADER
        {
            public uint dwType;
            public uint dwSize;
            public IntPtr hDevice;
            public IntPtr wParam;
        }

        /// <summary>
        /// The mouse body starts at offset 24, which fits a header of two 32-bit fields and two
        /// pointers on a 64-bit process. The HID body also starts there in the raw data, but its
        /// byte array can't overlap the mouse fields in a managed struct, so it sits after them
        /// and WindowHookProc reads its size from offset 24 itself.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 8)]
        public struct RAWINPUT
        {
            [FieldOffset(0)]
            public RAWINPUTHEADER header;
            [FieldOffset(24)]
            public RAWMOUSE mouse;
            [FieldOffset(48)]
            public RAWHID hid;
        }

        /// <summary>
        /// Explicit offsets mirror the native union, in which ulButtons shares its bytes with
        /// usButtonFlags and usButtonData. The struct spans 24 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 8)]
        public struct RAWMOUSE
        {
            [FieldOffset(0)]
            public UInt16 usFlags;
            [FieldOffset(4)]
            public UInt32 ulButtons;
            [FieldOffset(4)]
            public UInt16 usButtonFlags;
            [FieldOffset(6)]
            public UInt16 usButtonData;
            [FieldOffset(8)]
            public UInt32 ulRawButtons;
            [FieldOffset(12)]
            public Int32 lLastX;
            [FieldOffset(16)]
            public Int32 lLastY;
            [FieldOffset(20)]
            public UInt32 ulExtraInformation;
        }

        /// <summary>
        /// The array reference lies past the end of RAWMOUSE (24 bytes), since the runtime refuses a
        /// reference that overlaps the mouse fields in the RAWINPUT union. Its marshalled byte is not
        /// used: the report bytes are copied from offset 24 + 8 of the raw buffer.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 8)]
        public struct RAWHID
        {
            [FieldOffset(0)]
            public uint dwSizeHid;
            [FieldOffset(4)]
            public uint dwCount;
            [FieldOffset(24)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] bRawData;
        }

        public delegate int EnumWindowsProc(IntPtr hwnd, IntPtr lParam);

        [DllImport("Kernel32", EntryPoint = "FormatMessage", CharSet = CharSet.Unicode,
       BestFitMapping = false, SetLastError = true)]
        internal static extern UInt32 FormatMessage(UInt32 dwFlags, IntPtr lpSource,
                   UInt32 dwMessageId, UInt32 dwLanguageId,
                   [Out] System.Text.StringBuilder lpBuffer, Int32 nSize, IntPtr Arguments);

        [DllImport("User32", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Unicode,
            BestFitMapping = false, SetLastError = true)]
        internal static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("User32", EntryPoint = "EnumWindows", SetLastError = true)]
        internal static extern int EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("User32", EntryPoint = "GetWindowThreadProcessId")]
        internal static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        [DllImport("User32", EntryPoint = "GetWindowText", SetLastError = true,
            CharSet = CharSet.Unicode, BestFitMapping = false)]
        internal static extern int GetWindowText(IntPtr hWnd, IntPtr lpString, int nMaxCount);

        [DllImport("User32", EntryPoint = "RegisterRawInputDevices", SetLastError = true)]
        internal static extern int RegisterRawInputDevices(
            [In]RAWINPUTDEVICE[] pRawInputDevices,
            uint uiNumDevices,
            uint cbSize
            );
        [DllImport("User32", EntryPoint = "GetRegisteredRawInputDevices", SetLastError = true)]
        internal static extern UInt32 GetRegisteredRawInputDevices(
            [Out] RAWINPUTDEVICE[] pRawInputDevices,
            [In][Out] ref UInt32 puiNumDevices,
            [In] uint cbSize
            );
        [DllImport("User32", EntryPoint = "GetRawInputData")]
        internal static extern UInt32 GetRawInputData(
            IntPtr hRawInput,
            uint uiCommand,
            IntPtr pData,
            ref UInt32 pcbSize,
            UInt32 cbSizeHeader
            );
        [DllImport("User32", EntryPoint = "GetRawInputDeviceInfo", SetLastError = true,
            CharSet = CharSet.Unicode, BestFitMapping = false)]
        internal static extern UInt32 GetRawInputDeviceInfo(
            IntPtr hDevice,
            uint uiCommand,
            IntPtr pData,
            ref UInt32 pcbSize
            );
        [DllImport("User32", EntryPoint = "GetRawInputDeviceList", SetLastError = true)]
        internal static extern UInt32 GetRawInputDeviceList(
            [Out] RAWINPUTDEVICELIST[] pRawInputDeviceList,
            [Out] out UInt32 puiNumDevices,
            uint cbSize
            );
        [DllImport("User32", EntryPoint = "SetWindowsHookExA", SetLastError = true)]
        internal static extern IntPtr SetWindowsHookExA(int idHook, IntPtr lpfn, IntPtr hmod, uint dwThreadId);

        [DllImport("User32", EntryPoint = "UnhookWindowsHook", SetLastError = true)]
        internal static extern int UnhookWindowsHook(int nCode, IntPtr pfnFilterProc);

        [DllImport("User32", EntryPoint = "CallNextHookEx", SetLastError = true)]
        internal static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, UIntPtr wParam, IntPtr lParam);

        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode,
            BestFitMapping = false)]
        internal static extern IntPtr GetModuleHandle(string lpModuleName);

        /// <summary>
        /// Formats the last Win32 error into at most 255 characters. It is meaningful only when
        /// called right after the failing call.
        /// </summary>
        public static string GetLastErrorMessage() {
            var errmes = new System.Text.StringBuilder(255); int len = 255;
            FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero,
                (UInt32)Marshal.GetLastWin32Error(), 0, errmes, len, IntPtr.Zero);
            return errmes.ToString();
        }

        /// <summary>
        /// Signature shared by WindowHookProc and by the previous procedures it forwards to.
        /// </summary>
        public delegate IntPtr WindowProc(IntPtr HWND, UInt32 uMsg, UIntPtr wParam, IntPtr lParam);
    }
}
