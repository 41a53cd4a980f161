/*
 * Hooks the window procedure of each player window found by its title, registers those windows for
 * Win32 touch input, and turns the input into per-frame touch state that Unity scripts can read.
 * The hook runs on the window's thread and only copies TOUCHINPUT records into a queue under
 * s_Lock. Update drains that queue into per-ID Touch objects, ages their phases, ends stale
 * contacts and rebuilds the published list, then appends scripted debug touches. Initialize must
 * run before any input arrives, and each Initialize is balanced by a Terminate that restores the
 * saved window procedures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using AOT;
using UnityEngine.Profiling;

/*
Windowの特殊機能の利用
マルチディスプレイで動作することをサポートする
2ディスプレイを利用する場合はUnity Secondary Displayをプレイヤー片方に手動で切り替える
 */
using UnityEngine;

/// <summary> Windowのマルチタッチを取得するシステム </summary>
/// <note> このスクリプトのデバッグ実行は正常に行えないエディター起動以降の使用禁止 </note>
[UnityEngine.DefaultExecutionOrder(-5000)]
public class SubTouchSystem:MonoBehaviour
{
	/// <summary>
	/// Update mutates these objects in place across frames, so a reference taken from touches keeps
	/// changing on later frames.
	/// </summary>
	public class Touch
	{
		/// <summary>
		/// Native IDs come from the unsigned dwID and debug IDs are negative, so the two sources
		/// never share an ID.
		/// </summary>
		public Int64 id;
		/// <summary> 使われない </summary>
		public bool primary;
		public Vector3 position;
		public Vector3 startPosition;
		public Vector3 deltaPosition;
		public TouchPhase phase;
		public DateTime downTimestamp;
		public DateTime updateTimestamp;
	}
	
	/// <summary>
	/// Began and Moved are reported for one frame before Update turns them into Stationary. None
	/// marks a free debug slot.
	/// </summary>
	public enum TouchPhase
	{
		None,
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	/// <summary>
	/// Created by Initialize so Unity calls Update every frame; the execution order of -5000 lets
	/// it refresh touches before most other scripts run Update.
	/// </summary>
	static SubTouchSystem	_insatance = null;
	/// <summary>
	/// Only the first Initialize installs hooks, and only the Terminate that brings the count back
	/// to zero removes them.
	/// </summary>
	static uint				s_RefCount = 0;
	/// <summary>
	/// Before Initialize both entries are null, so the display queries return their fallbacks.
	/// Initialize replaces the array with one entry per display.
	/// </summary>
	static ScreenData[]		s_ScreenData = new ScreenData[2];
    /// <summary>
    /// Keys are collected first because entries can't be removed from the dictionary while it is
    /// being enumerated.
    /// </summary>
    List<uint> removeList = new List<uint>();

    /// <summary>
    /// Serializes the window procedure, which fills the queue, with Update, which drains it, and
    /// with Terminate, which removes the hooks.
    /// </summary>
    public static object s_Lock= new object();
	static Queue <NativeMethods.TOUCHINPUT> s_TouchQueue = new Queue < NativeMethods.TOUCHINPUT>();
	/// <summary>
	/// Keyed by the native contact ID. An entry lives from its first input record until the frame
	/// after it is Ended.
	/// </summary>
	static Dictionary <uint, Touch> s_TouchStatus = new Dictionary <uint, Touch>();
	static List<Touch> s_TouchFinal = new List<Touch>();

	public static Touch[] touches{
		get{
			// ToArray gives a new array each call, but its elements are the same Touch objects
			// that Update keeps mutating.
			return s_TouchFinal.ToArray();
		}
	}

	private const int DEBUG_TOUCH_MAX = 10;
	/// <summary>
	/// With this bias the first debug slot gets ID -101 and the tenth gets -110.
	/// </summary>
	private const int DEBUG_INDEX_BIAS = 100;
	/// <summary> 追加するデバッグ用のタッチをStartDebugTouchで管理するためのクラス </summary>
	class DebuTouch
	{
		/// <summary>
		/// Receives the touch ID and the time since the touch began, and returns the new position
		/// and whether this is the last update.
		/// </summary>
		public Func<Int64, TimeSpan, DebugTouchUpdateResult> update;
		public Touch t = new Touch();
	}
	static List<DebuTouch> s_DebugTouchStatus = new List<DebuTouch>();
	public struct DebugTouchUpdateResult
	{
		/// <summary> この更新で表示する座標 </summary>
		public Vector3 position;
		/// <summary> 最後の更新の場合のみ true </summary>
		public bool end;
	}
	/// <summary> PC画面上の座標を指定して同時タッチ単一タップのデバッグ操作追加  </summary>
	/// <remarks>追加された後の移動に重い処理を行う場合は、非同期で計算しておいて、タッチ箇所更新時は計算結果の参照だけにしないとタッチが間に合わない可能性がある</remarks>
	public static Int64 StartDebugTouch(Vector3 pos, Func<Int64, TimeSpan, DebugTouchUpdateResult> updateCallback)
	{
		//開始状態か終了状態のタッチを探す
		DebuTouch dbg = null;
		// Below the cap a new slot is always added, even when an older slot is free. Only at ten
		// slots is a None slot reused, and it keeps its earlier ID.
		if (s_DebugTouchStatus.Count >= DEBUG_TOUCH_MAX )
		{
			for (int i = 0; i < s_DebugTouchStatus.Count; ++i)
			{
				if (s_DebugTouchStatus[i].t.phase == TouchPhase.None)
				{
					dbg = s_DebugTouchStatus[i];
					break;
				}
			}
		}
		else
		{
			dbg = new DebuTouch();
			s_DebugTouchStatus.Add(dbg);
			// Uses the count after the Add, so the first slot gets -(1 + 100) = -101.
			dbg.t.id = -(s_DebugTouchStatus.Count + DEBUG_INDEX_BIAS);
		}
		// All ten slots are busy. The 0 returned here is never the ID of a debug touch.
		if (dbg == null)
		{
            UnityEngine.Debug.LogWarning("デバッグ用同時タッチ数オーバー");
            return 0;
		}

		dbg.update = updateCallback;
		dbg.t.position = pos;
		dbg.t.deltaPosition = Vector3.zero;
		dbg.t.startPosition = dbg.t.position;
		dbg.t.downTimestamp = DateTime.UtcNow;
		dbg.t.updateTimestamp = dbg.t.downTimestamp;
		// The next UpdateDebugTouch reports this once as Began, and the callback is first called
		// on the frame after that.
		dbg.t.phase = TouchPhase.Began;

		return dbg.t.id;
	}
	/// <summary> デバッグ用タッチの更新 </summary>
	static List<Touch> debugTouchList = new List<Touch>();
	/// <summary>
	/// Returns the static list itself, which is cleared on each call. Update copies the items into
	/// s_TouchFinal at once.
	/// </summary>
	static List<Touch> UpdateDebugTouch(DateTime now)
	{
		List <Touch> final = debugTouchList;
		debugTouchList.Clear();
		for (int i = 0; i < s_DebugTouchStatus.Count; ++i)
		{
			DebuTouch dbg = s_DebugTouchStatus[i];
			// An Ended touch was already reported on the previous frame, so its slot is freed now
			// and its callback dropped. None slots match no branch and are skipped.
			if (dbg.t.phase == TouchPhase.Ended || dbg.t.phase == TouchPhase.Canceled)
			{
				dbg.update = null;
				dbg.t.phase = TouchPhase.None;
			}
			else if (dbg.t.phase == TouchPhase.Began)
			{
				final.Add(dbg.t);
				dbg.t.phase = TouchPhase.Stationary;
			}
			else if (dbg.t.phase == TouchPhase.Moved || dbg.t.phase == TouchPhase.Stationary)
			{
				// Elapsed time since Began; a call 0.25 s after the start passes 250 ms.
				TimeSpan ts = now - dbg.t.downTimestamp;
				var update = dbg.update(dbg.t.id, ts);
				// Moving from (10,0,0) to (13,0,0) gives a delta of (3,0,0) and the phase Moved.
				dbg.t.deltaPosition = update.position - dbg.t.position;
				dbg.t.position = update.position;
				// end wins even if the position changed. The touch is reported as Ended this frame
				// and freed on the next.
				if (update.end)
				{
					dbg.t.phase = TouchPhase.Ended;
				}
				else if (dbg.t.deltaPosition == Vector3.zero)
				{
					dbg.t.phase = TouchPhase.Stationary;
				}
				else
				{
					dbg.t.phase = TouchPhase.Moved;
				}
				dbg.t.updateTimestamp = now;
				final.Add(dbg.t);
			}
		}

		return final;
	}


	/// <summary> ディスプレイの位置 </summary>
	/// <param name="idx">識別子</param>
	/// <note>ディスプレイの座標をGetWindowRect関数で得られる矩形とする</note>
	public static Vector2 GetDisplayOffset(int idx)
	{
		// X is the window's left edge, and Y is its bottom edge relative to display 0. A window
		// with left 1920 and bottom 1080 over a main bottom of 1080 gives (1920, 0).
		if (s_ScreenData != null && idx < s_ScreenData.Length && s_ScreenData[idx] != null)
		{
			return new Vector2(
				s_ScreenData[idx].rect.left,
				s_ScreenData[idx].rect.bottom - s_ScreenData[0].rect.bottom
				);
		}
		return new Vector2(0,0);
	}

	/// <summary> ディスプレイの解像度 </summary>
	/// <param name="idx">識別子</param>
	/// <note>ディスプレイの矩形をGetWindowRect関数で得られる矩形とする</note>
	public static Vector2 GetDisplaySize(int idx)
	{
		if (s_ScreenData != null && idx < s_ScreenData.Length && s_ScreenData[idx] != null)
		{
			return new Vector2(
				s_ScreenData[idx].rect.width,
				s_ScreenData[idx].rect.height
				);
		}
		// Before Initialize, after Terminate, or for a display with no entry, falls back to
		// Unity's screen size.
		return new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
	}

	/// <summary> ウィンドウのタイトルバーの文字列を取得する。　</summary>
	/// <param name="idxScreen">ウィンドウの識別子</param>
	static string getWindowName(int idxScreen)
	{
		// Only displays 0 and 1 have a title. Other indices throw, and Initialize catches that to
		// skip those displays.
		switch (idxScreen)
		{
			case 0:
				return Application.productName;
			case 1:
				return "Unity Secondary Display";
			default:
				throw new ArgumentException();
		}
	}

	/// <summary> ウィンドウのタイトルバーの文字列から、ウィンドウハンドルを探す </summary>
	/// <param name="name">ウィンドウのタイトル</param>
	static IntPtr getWindowHandle(string name)
	{
		// Matches the first window of this process whose title compares equal to name. List.Find
		// gives IntPtr.Zero when none matches.
		return EnumWindow.GetWindowHandle().Find(
			(nint _item) =>{
				return (GetTile(_item).CompareTo(name) == 0);
			}
			);
	}


	/// <summary> ウィンドウプロシージャをこのシステムのものに差し替える </summary>
	public static void Initialize()
	{
		// The host object is recreated whenever it is missing, even on a nested call.
		if (_insatance == null)
		{
			_insatance = new GameObject("SubDisplayTouchSystem").AddComponent<SubTouchSystem>();
			DontDestroyOnLoad(_insatance);
		}
		//二重にInitializeを呼んだ場合
		if (s_RefCount > 0)
		{
			s_RefCount += 1;
			return ;
		}
		s_RefCount += 1;

		// Taken once before the loop. The list is EnumWindow's shared buffer, which its next call
		// clears.
		List<IntPtr> winHandles = EnumWindow.GetWindowHandle();

		// Displays that are skipped below keep a null entry here.
		s_ScreenData = new ScreenData[Display.displays.Length];
		for (int i = 0; i < s_ScreenData.Length; ++i)
		{
			string winName;
			try
			{
				winName = getWindowName(i);
			}
			catch (System.Exception)
			{
				continue;
			}
			ScreenData scr = new ScreenData();
			s_ScreenData[i] = scr;

			scr.hwnd = winHandles.Find(
				(nint item) => {
					if (GetTile(item).CompareTo(winName) == 0)
						return true;
					return false;
				}
				);
			// No window with this title. The entry stays with a zero handle and no hook, and
			// Terminate skips it.
			if (scr.hwnd == IntPtr.Zero)
			{
				UnityEngine.Debug.LogError($"SubTouchSystem {i} FindWindow {winName} null");
				continue;
			}
			Int32 result = 0;
			// Windows must be registered before WM_TOUCH reaches them; TWF_WANTPALM also asks for
			// palm contacts.
			result = NativeMethods.RegisterTouchWindow(scr.hwnd, NativeMethods.TWF_WANTPALM);
			if (result == 0)
			{
				UnityEngine.Debug.LogError($"SubTouchSystem {i} RegisterTouchWindow : {GetLastErrorMessage()}");
				scr.hwnd = IntPtr.Zero;
				continue;
			}

			// The static field keeps the delegate reachable so the garbage collector can't reclaim
			// it while the window still calls the pointer. All displays share this one delegate.
			scr.WinProcPtr = Marshal.GetFunctionPointerForDelegate(s_WinProc = WindowHookProc); ;
			// The previous procedure returned here is kept so messages can be forwarded to it and
			// it can be restored later.
			scr.prevWinProcPtr = NativeMethods.SetWindowLongPtrW(scr.hwnd, NativeMethods.GWLP_WNDPROC, scr.WinProcPtr);


			// A zero return ends Initialize, so the remaining displays are not processed.
			if (scr.prevWinProcPtr == IntPtr.Zero)
			{
				UnityEngine.Debug.LogError($"SubTouchSystem {i} SetWindowLongPtrW {GetLastErrorMessage()}");
				return;
			}
			UnityEngine.Debug.Log($"SubTouchSystem {i} s_PrevWinProcPtr : {scr.prevWinProcPtr}");
			// Wraps the previous procedure so WindowHookProc can forward every message to it.
			scr.prevWinProc = Marshal.GetDelegateForFunctionPointer<NativeMethods.WindowProc>(scr.prevWinProcPtr);

			//ウィンドウ矩形を取得
			NativeMethods.GetWindowRect(scr.hwnd, out scr.rect);
		}
	}

	/// <summary> ウィンドウプロシージャを元に戻す </summary>
	public static void Terminate()
	{
		// Holding the lock keeps the window procedure from running mid-message while the hooks are
		// removed and s_ScreenData is cleared.
		lock (s_Lock)
		{
			s_RefCount -= 1;
			// A nested Terminate only decrements the count.
			if (s_RefCount > 0)
				return;
            if (s_ScreenData != null)
            {
                for (int i = 0; i < s_ScreenData.Length; ++i)
                {
                    ScreenData scr = s_ScreenData[i];
                    if (scr == null)
                        continue;
                    // The window procedure is restored for every window this system hooked. If the
                    // value replaced is not this system's handler, another hook was installed over
                    // it, and that value is written back so the later hook stays in place.
                    if(scr.prevWinProcPtr != IntPtr.Zero )
                    {
                        //なんか取得できる関数だったみたい
                        IntPtr ptr = NativeMethods.SetWindowLongPtrW(scr.hwnd, NativeMethods.GWLP_WNDPROC, scr.prevWinProcPtr);
                        UnityEngine.Debug.Log($"SubTouch Terminate SetWindowLongPtrW func_prev : {ptr}");
                        if (ptr != scr.WinProcPtr)
                        {
                            NativeMethods.SetWindowLongPtrW(scr.hwnd, NativeMethods.GWLP_WNDPROC, ptr);
                        }
                    }
                    // Clearing the hook fields keeps a later Initialize from restoring stale
                    // pointers.
                    s_ScreenData[i].prevWinProcPtr = IntPtr.Zero;
                    s_ScreenData[i].prevWinProc = null;
                    s_ScreenData[i].WinProcPtr = IntPtr.Zero;
					if (s_ScreenData[i].hwnd != IntPtr.Zero)
					{
                        // Unregistration happens after the original procedure is back in place.
                        if (NativeMethods.UnregisterTouchWindow(s_ScreenData[i].hwnd) == 0)
                        {
                            UnityEngine.Debug.LogError("SubTouch Terminate " + GetLastErrorMessage());
                        }
						s_ScreenData[i].hwnd = IntPtr.Zero;
					}
                }
            }
			// With the array null, any late WindowHookProc call returns zero and the display
			// queries use their fallbacks.
			s_ScreenData = null;

		}
        // Destroyed outside the lock. OnDestroy also clears _insatance.
        if (_insatance != null && _insatance.gameObject!= null)
        { 
            GameObject.Destroy(_insatance.gameObject);
        }
        _insatance = null;

	}
	void Update()
	{
		DateTime now = DateTime.UtcNow;

		// Runs outside the lock because only Update touches s_TouchStatus; the window procedure
		// only writes the queue.
		removeList.Clear();
		foreach (var item in s_TouchStatus)
        {
            // These were reported as Ended on the previous frame, so they are dropped now.
            if (item.Value.phase == TouchPhase.Ended || item.Value.phase == TouchPhase.Canceled)
            {
                removeList.Add(item.Key);
            }
            else if (item.Value.phase == TouchPhase.Moved || item.Value.phase == TouchPhase.Began)
            {
				item.Value.phase = TouchPhase.Stationary;
            }
        }
        foreach (var p in removeList)
        {
            s_TouchStatus.Remove(p);
        }

        lock (s_Lock)
		{
			while (s_TouchQueue.Count > 0)
			{
				NativeMethods.TOUCHINPUT t = s_TouchQueue.Dequeue();
				Touch info;
				if (s_TouchStatus.ContainsKey(t.dwID))
					 info = s_TouchStatus[t.dwID];
				else
				{
					info = new Touch();
                    info.id = t.dwID;
					s_TouchStatus.Add(t.dwID, info);
					// primary is taken only from the record that creates the entry.
					info.primary = (t.dwFlags & NativeMethods.TOUCHEVENTF_PRIMARY) != 0;
				}
				// Input is in hundredths of a pixel, so x = 150050 becomes 1500.5. z is fixed at
				// 1.
				Vector3 pos = new Vector3(t.x * 0.01f, t.y * 0.01f, 1);
				// Flips Y against the main window's height: y 100 in a window 1080 high becomes
				// 980. X stays a screen coordinate.
				ConvertUnityCoordinate(ref pos, ref s_ScreenData[0].rect);
                info.deltaPosition = pos - info.position;
				info.position = pos;
				// The flags are checked in the order DOWN, MOVE, UP, so a record that carries UP
				// always ends the touch.
				if ((t.dwFlags & NativeMethods.TOUCHEVENTF_DOWN) != 0)
				{
					info.deltaPosition = Vector3.zero;
					info.startPosition = info.position;
					info.downTimestamp = now;
					info.phase = TouchPhase.Began;
				}
				if ((t.dwFlags & NativeMethods.TOUCHEVENTF_MOVE) != 0)
				{
					info.phase = TouchPhase.Moved;
				}
				if ((t.dwFlags & NativeMethods.TOUCHEVENTF_UP) != 0)
				{
					//帰ってこない
					info.phase = TouchPhase.Ended;
				}
				info.updateTimestamp = now;
			}
			//帰ってこない場合があるので500ミリ秒以上たっているタッチは終了扱い
			foreach (var item in s_TouchStatus)
			{
				// Measured from the last record, so any contact without a new record for over 500
				// ms, even one held still, is ended and then removed on the next frame.
				TimeSpan ts = now - item.Value.updateTimestamp;
				if (ts.TotalMilliseconds > 500)
				{
					item.Value.phase = TouchPhase.Ended;
				}
			}
			s_TouchFinal.Clear();
			// A new entry whose first record had none of DOWN, MOVE or UP stays None and is left
			// out.
			foreach (var item in s_TouchStatus)
			{
				if(item.Value.phase != TouchPhase.None)
					s_TouchFinal.Add(item.Value);
			}
		}
		// Debug touches are appended after the native ones.
		foreach (var item in UpdateDebugTouch(now))
		{
			s_TouchFinal.Add(item);
		}
	}

	void OnDestroy()
	{
		// Lets the next Initialize create a new host.
		_insatance = null;
	}

    public static string GetTile(nint hwnd)
	{
		// Room for 1024 UTF-16 characters; longer titles come back cut short. The buffer is freed
		// once the string is copied.
		IntPtr buf = Marshal.AllocHGlobal(1024 * sizeof(char));
		NativeMethods.GetWindowText(hwnd, buf, 1024);
		string name = Marshal.PtrToStringUni(buf);
		Marshal.FreeHGlobal(buf);
		return name;
	}


	public static class EnumWindow
	{
		/// <summary>
		/// Reused by every call; the list returned is this same instance.
		/// </summary>
		static List<IntPtr> s_EnumHwnd = new List<IntPtr>();

		public static List < IntPtr> GetWindowHandle()
		{
			// The process ID is passed through lParam so the callback keeps only this process's
			// windows.
			int targetProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
			lock (s_EnumHwnd)
			{
				s_EnumHwnd.Clear();
				NativeMethods.EnumWindows(EnumWindows,(IntPtr)targetProcessId);
				return s_EnumHwnd;
			}
		}

		/// <summary>
		/// A static method with this attribute can be called back from native code under IL2CPP's
		/// ahead-of-time build.
		/// </summary>
		[AOT.MonoPInvokeCallback(typeof(NativeMethods.EnumWindowsProc))]
		static Int32 EnumWindows(IntPtr hwnd, IntPtr lParam)
		{
			// プロセスIDを取得
			int targetProcessId = (int)lParam;
			int processId;
			NativeMethods.GetWindowThreadProcessId(hwnd, out processId);
			if (processId == targetProcessId)
			{
				s_EnumHwnd.Add(hwnd);
			}
			// A nonzero return makes EnumWindows continue to the next window.
			return -1;
		}
	}

	/// <summary>
	/// Holds the hook delegate for as long as any window may call it.
	/// </summary>
	static NativeMethods.WindowProc s_WinProc;

	[AOT.MonoPInvokeCallback(typeof(NativeMethods.WindowProc))]
	static IntPtr WindowHookProc(IntPtr HWND, uint uMsg, UIntPtr wParam, IntPtr lParam)
	{

        // Runs on the window's thread. The lock orders queue writes against Update and Terminate.
        lock (s_Lock)
        {
			try
			{
				if (s_ScreenData == null)
				{
					return IntPtr.Zero;
				}
				// The index maps the handle to a display, and index 0 is the main window.
				int screenDataIndex = Array.FindIndex(
					s_ScreenData,
					(_item) =>
					{
						return _item.hwnd == (nint)HWND;
					}
					);

				if (screenDataIndex < 0)
				{
					return IntPtr.Zero;
				}
				// On the main window the touch handle is left to the previous procedure; on other
				// windows it is closed here after copying.
				bool ignoreTouchEvent = (screenDataIndex != 0);
				if (uMsg == NativeMethods.WM_TOUCH)
				{
					// The low 16 bits of wParam give the record count, so 0x0002 means 2 records.
					int numInputs = (int)(wParam.ToUInt64() & 0xFFFF);
					NativeMethods.TOUCHINPUT[] inputs = new NativeMethods.TOUCHINPUT[numInputs];
					// cbSize must equal the size of the managed struct. On failure nothing is
					// queued, but the message is still forwarded.
					if (NativeMethods.GetTouchInputInfo(lParam, (UInt32)numInputs, inputs, Marshal.SizeOf < NativeMethods.TOUCHINPUT>()) == 0)
					{
						UnityEngine.Debug.LogError(GetLastErrorMessage());
					}
					else
					{
						for (int i = 0; i < inputs.Length; ++i)
						{
							s_TouchQueue.Enqueue(inputs[i]);
						}
						if (ignoreTouchEvent)
						{
							if (NativeMethods.CloseTouchInputHandle(lParam) == 0)
							{
								UnityEngine.Debug.LogError("SubTouchSystem WindowHookProc CloseTouchInputHandle : " + GetLastErrorMessage());
							}
						}
					}
				}

                // Every message, WM_TOUCH included, goes to the saved procedure. Without one, or
                // after an exception, the hook returns zero.
                if (s_ScreenData[screenDataIndex].prevWinProc != null)
                    return s_ScreenData[screenDataIndex].prevWinProc(HWND, uMsg, wParam, lParam);
            } catch(System.Exception e)
			{
                UnityEngine.Debug.LogException(e);
			}
            return IntPtr.Zero;
		}
	}

	/// <summary>
	/// Must be called straight after the failing call. SetLastError on the imports makes
	/// GetLastWin32Error hold that call's code.
	/// </summary>
	public static string GetLastErrorMessage()
	{
		// Messages longer than the 255-character capacity are cut short.
		StringBuilder sb = new StringBuilder(255);

		NativeMethods.FormatMessage(
			NativeMethods.FORMAT_MESSAGE_FROM_SYSTEM,
			IntPtr.Zero,
			(uint)Marshal.GetLastWin32Error(),
			0,
			sb,
			sb.Capacity,
			IntPtr.Zero
			);


		return sb.ToString();
	}
	public static class NativeMethods
	{
		/// <summary>
		/// Index of the window procedure slot for SetWindowLongPtrW.
		/// </summary>
		public const int GWLP_WNDPROC = (-4);
		public const UInt32 FORMAT_MESSAGE_FROM_SYSTEM = 0x00001000;

		public const uint TWF_FINETOUCH = 0x00000001;
		public const uint TWF_WANTPALM = 0x00000002;

		public const uint WM_TOUCH = 0x0240;

		public const uint TOUCHINPUTMASKF_CONTACTAREA = 0x00000004;
		public const uint TOUCHINPUTMASKF_EXTRAINFO = 0x00000002;
		public const uint TOUCHINPUTMASKF_TIMEFROMSYSTEM = 0x00000001;

		public const uint TOUCHEVENTF_MOVE = 0x01;
		public const uint TOUCHEVENTF_DOWN = 0x02;
		public const uint TOUCHEVENTF_UP = 0x04;
		public const uint TOUCHEVENTF_INRANGE = 0x08;
		public const uint TOUCHEVENTF_PRIMARY = 0x10;
		public const uint TOUCHEVENTF_NOCOALESCE = 0x20;
		public const uint TOUCHEVENTF_PALM = 0x80;


		// Windows APIをインポート
		[DllImport("user32", EntryPoint = "FindWindow", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false)]
		public static extern IntPtr FindWindow(string className, string windowName);

		/// <summary> タッチ入力の受け取りを登録する </summary>
		/// <param name="hwnd">受け取るウィンドウ</param>
		/// <param name="ulFlags">TWF_FINETOUCHかTWF_WANTPALMのいずれか</param>
		[DllImport("user32", EntryPoint = "RegisterTouchWindow", SetLastError = true)]
		public static extern Int32 RegisterTouchWindow(IntPtr hwnd, UInt32 ulFlags);

		[DllImport("user32", EntryPoint = "UnregisterTouchWindow", SetLastError = true)]
		public static extern Int32 UnregisterTouchWindow(IntPtr hwnd);

		[DllImport("kernel32", EntryPoint = "FormatMessage", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false)]
		internal static extern uint FormatMessage(
			uint dwFlags,
			IntPtr lpSource,
			uint dwMessageId,
			uint dwLanguageId,
			[Out] StringBuilder lpBuffer,
			int nSize, IntPtr Arguments);

		/// <summary> 関数が正常に実行された場合、戻り値は、指定されたオフセットの古い値です。</summary>
		/// <remarks>記述は32bitだけど、実行環境に依存してポインタ変えるらしい</remarks>
		[DllImport("user32", EntryPoint = "SetWindowLongPtrW", SetLastError = true)]
		internal static extern IntPtr SetWindowLongPtrW(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

		public delegate int EnumWindowsProc(IntPtr hwnd, IntPtr lParam);
		/// <summary>
		/// ウィンドウを列挙して、それぞれに対してコールバック関数を呼び出します。
		/// </summary>
		/// <param name="lpEnumFunc">コールバック関数</param>
		/// <param name="lParam">コールバック関数に渡す値</param>
		[DllImport("User32", EntryPoint = "EnumWindows", SetLastError = true)]
		internal static extern int EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

		/// <summary> ウィンドウのスレッドが作成されたプロセスの識別子を取得する </summary>
		/// <param name="hWnd"> ウィンドウのハンドル</param>
		/// <param name="lpdwProcessId"> 取得するプロセス識別子</param>
		[DllImport("User32", EntryPoint = "GetWindowThreadProcessId")]
		internal static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

		/// <summary> ウィンドウタイトル文字列を取得します。 </summary>
		/// <param name="hWnd"> ウィンドウのハンドル</param>
		/// <param name="lpString"> ウィンドウタイトルのバッファ</param>
		/// <param name="nMaxCount"> 最大文字数</param>
		/// <returns> 実際に取得した文字列の文字数</returns>
		[DllImport("User32", EntryPoint = "GetWindowText", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false)]
		internal static extern int GetWindowText(IntPtr hWnd, IntPtr lpString, int nMaxCount);


        /// <summary> タッチ情報を取得する。 </summary>
        /// <param name="hTouchInput"> WM_TOUCHのlParam</param>
        /// <param name="cInputs"> pInputs配列の要素数</param>
        /// <param name="pInputs"> TOUCHINPUT構造体の配列</param>
        /// <param name="cbSize"> TOUCHINPUT構造体のサイズ</param>
        [DllImport("User32", EntryPoint = "GetTouchInputInfo", SetLastError = true)]
		internal static extern int GetTouchInputInfo(IntPtr hTouchInput, uint cInputs, NativeMethods.TOUCHINPUT[] pInputs, int cbSize);

		/// <summary> タッチ入力ハンドルを閉じます。 </summary>
		/// <param name="hTouchInput">タッチ入力ハンドル</param>
		[DllImport("User32", EntryPoint = "CloseTouchInputHandle", SetLastError = true)]
		internal static extern int CloseTouchInputHandle(IntPtr hTouchInput);

		/// <summary> ウィンドウの位置と大きさを取得する</summary>
		[DllImport("User32.dll", EntryPoint = "GetWindowRect")]
		public static extern Int32 GetWindowRect(IntPtr hWnd,out RECT lpRect);

		public delegate IntPtr WindowProc(IntPtr HWND, uint uMsg, UIntPtr wParam, IntPtr lParam);

		/// <summary>
		/// The layout must match native TOUCHINPUT, because GetTouchInputInfo fills the array using
		/// Marshal.SizeOf of this struct as the element size.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct TOUCHINPUT
		{
			public Int32 x;                     /* x coordinate of the touch contact area, in hundredths of a pixel of physical screen coordinates. */
			public Int32 y;                     /* y coordinate of the touch contact area, in hundredths of a pixel of physical screen coordinates. */
			public IntPtr hSource;              /* unique device identifier included in WM_TOUCH message */
			public uint dwID;          /* touch event id */
			public uint dwFlags;       /* combination of TOUCHEVENTF_ flags */
			public uint dwMask;        /* combination of TOUCHINPUTMASKF_ flags */
			public uint dwTime;        /* system timestamp when this message was generated.  The value is in the same timebase as GetTickCount. */
			public IntPtr dwExtraInfo;          /* unique value associated with each touch event as set by the pen / touch device driver */
			public UInt32 cxContact;   /* width in pixels of the touch contact geometry of the digitizer device.  Valid when the TOUCHINPUTMASKF_CONTACTAREA bit is set in dwMask */
			public UInt32 cyContact;   /* height in pixels of the touch contact geometry of the digitizer device.  Valid when the TOUCHINPUTMASKF_CONTACTAREA bit is set in dwMask */
		};


		[StructLayout(LayoutKind.Sequential, Pack = 8)]
		public struct RECT
		{
			public int left, top, right, bottom;
			/// <summary>
			/// Derived values; for left 100 and right 1380 the width is 1280.
			/// </summary>
			public int width => right - left;
			public int height => bottom - top;
			public override string ToString()
			{
				return $"({left} {top} {right} {bottom})";
			}
		}
	}



	/// <summary>
	/// Hook state for one display. Displays that were skipped keep a null entry.
	/// </summary>
	private class ScreenData
	{
		public IntPtr hwnd = IntPtr.Zero;
		/// <summary>
		/// Zero means no hook was installed, so Terminate skips the restore.
		/// </summary>
		public IntPtr prevWinProcPtr = IntPtr.Zero;
		/// <summary> 代入で先に書き込んでいるハンドラー </summary>
		public IntPtr WinProcPtr = IntPtr.Zero;
		public NativeMethods.WindowProc prevWinProc;
		public NativeMethods.RECT rect;
	}

	private static void ConvertWindowCoordinate(ref Vector3 pos, ref NativeMethods.RECT winRect)
	{
		// Gives window-relative X and Y measured up from the bottom edge. (300, 200) with left 100
		// and bottom 1080 becomes (200, 880).
		pos.x = -winRect.left + pos.x;
		pos.y = winRect.bottom - pos.y;
	}
	private static void ConvertUnityCoordinate(ref Vector3 pos, ref NativeMethods.RECT winMainRect)
	{
		// Only Y changes; it is measured up from the bottom of a window of this height.
		pos.y = -(pos.y - winMainRect.height);
	}
	public static NativeMethods.RECT GetWindowRect(string name)
	{
		// A null class name matches any class, and the search is not limited to this process.
		IntPtr hnd = NativeMethods.FindWindow(null, name);
		NativeMethods.GetWindowRect(hnd, out var rect);
		return rect;
	}
}
