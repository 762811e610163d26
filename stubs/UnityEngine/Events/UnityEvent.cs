// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with inspector (persistent) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	/// <summary>A listener wired in the inspector: a target object and the name of a method on it.</summary>
	[Serializable]
	internal sealed class PersistentCall
	{
		public Object m_Target;
		public string m_MethodName;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] List<Delegate> _Listeners;

		public int GetPersistentEventCount() => m_PersistentCalls.Count;
		public Object GetPersistentTarget(int inIndex) => m_PersistentCalls[inIndex].m_Target;
		public string GetPersistentMethodName(int inIndex) => m_PersistentCalls[inIndex].m_MethodName;
		/// <summary>Wires a listener as the inspector does (what the scene file would hold).</summary>
		internal void AddPersistentCall(Object inTarget, string inMethodName) => m_PersistentCalls.Add(new PersistentCall { m_Target = inTarget, m_MethodName = inMethodName });

		public void RemoveAllListeners() => Listeners.Clear();
		internal List<Delegate> Listeners => _Listeners ??= new List<Delegate>();

		internal void Remove(Delegate inCall) => Listeners.RemoveAll(d => d.Equals(inCall));

		/// <summary>Calls the persistent calls, then returns the runtime listeners as they were before the first call.</summary>
		protected Delegate[] CallPersistent(params object[] inArgs)
		{
			Delegate[] runtime = Listeners.ToArray();
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				if (call.m_Target == null || string.IsNullOrEmpty(call.m_MethodName)) continue;
				// Picks a public instance method by name and parameter count alone, preferring one
				// that takes the event's arguments over a parameterless one; Unity's persistent
				// calls also store a call mode and argument types.
				MethodInfo m = call.m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
					.Where(x => x.Name == call.m_MethodName && (x.GetParameters().Length == inArgs.Length || x.GetParameters().Length == 0))
					.OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
				if (m == null) { Debug.LogError($"Missing method {call.m_MethodName} on {call.m_Target}"); continue; }
				// MethodInfo.Invoke wraps any exception thrown by the target in a
				// TargetInvocationException, whereas a Unity event raises the target's own
				// exception.
				m.Invoke(call.m_Target, m.GetParameters().Length == 0 ? Array.Empty<object>() : inArgs);
			}
			return runtime;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction inCall) => Listeners.Add(inCall);
		public void RemoveListener(UnityAction inCall) => Remove(inCall);
		public void Invoke() { foreach (UnityAction a in CallPersistent()) a(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> inCall) => Listeners.Add(inCall);
		public void RemoveListener(UnityAction<T0> inCall) => Remove(inCall);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in CallPersistent(arg0)) a(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> inCall) => Listeners.Add(inCall);
		public void RemoveListener(UnityAction<T0, T1> inCall) => Remove(inCall);
		public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in CallPersistent(arg0, arg1)) a(arg0, arg1); }
	}
}
