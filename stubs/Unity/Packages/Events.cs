// Stand-in of UnityEngine.Events: UnityAction delegates and UnityEvent lists that really add, remove and invoke listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	[Serializable]
	public abstract partial class UnityEventBase
	{
		public abstract void RemoveAllListeners();
	}

	/// <summary>Listener list shared by the UnityEvent forms; invoking calls a snapshot so listeners may change the list.</summary>
	[Serializable]
	public abstract partial class UnityEventBase<TDelegate> : UnityEventBase where TDelegate : Delegate
	{
		/// <summary>
		/// Holds only listeners added by code; Unity's UnityEvent also invokes persistent listeners
		/// set in the Inspector.
		/// </summary>
		[NonSerialized] readonly List<TDelegate> m_Calls = new List<TDelegate>();
		public void AddListener(TDelegate call) { if (call != null) m_Calls.Add(call); }
		/// <summary>
		/// Drops only the last equal delegate; Unity removes every runtime listener with the same
		/// target and method.
		/// </summary>
		public void RemoveListener(TDelegate call) { int i = m_Calls.LastIndexOf(call); if (i >= 0) m_Calls.RemoveAt(i); }
		public override void RemoveAllListeners() => m_Calls.Clear();
		protected TDelegate[] Calls => m_Calls.ToArray();
	}

	[Serializable] public partial class UnityEvent : UnityEventBase<UnityAction> { public void Invoke() { foreach (var c in Calls) c(); } }
	[Serializable] public partial class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> { public void Invoke(T0 a) { foreach (var c in Calls) c(a); } }
	[Serializable] public partial class UnityEvent<T0, T1> : UnityEventBase<UnityAction<T0, T1>> { public void Invoke(T0 a, T1 b) { foreach (var c in Calls) c(a, b); } }
	[Serializable] public partial class UnityEvent<T0, T1, T2> : UnityEventBase<UnityAction<T0, T1, T2>> { public void Invoke(T0 a, T1 b, T2 c2) { foreach (var c in Calls) c(a, b, c2); } }
	[Serializable] public partial class UnityEvent<T0, T1, T2, T3> : UnityEventBase<UnityAction<T0, T1, T2, T3>> { public void Invoke(T0 a, T1 b, T2 c2, T3 d) { foreach (var c in Calls) c(a, b, c2, d); } }
}
