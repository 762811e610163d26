// Stand-in for UnityEngine (core module): MonoBehaviour, coroutines and their yield instructions, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{

		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator inRoutine)
		{
			if (inRoutine == null) throw new NullReferenceException("routine is null");
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			return StubEngine.StartCoroutine(this, inRoutine);
		}
		public Coroutine StartCoroutine(string inMethodName) => StartCoroutine(inMethodName, null);
		public Coroutine StartCoroutine(string inMethodName, object inValue)
		{
			System.Reflection.MethodInfo m = StubEngine.FindMethod(GetType(), inMethodName);
			if (m == null) { Debug.LogError($"Coroutine '{inMethodName}' couldn't be started!"); return null; }
			object[] args = m.GetParameters().Length == 1 ? new[] { inValue } : Array.Empty<object>();
			return StartCoroutine((IEnumerator)m.Invoke(this, args));
		}
		internal void StopCoroutine(Coroutine inRoutine) { if (inRoutine != null) StubEngine.StopCoroutine(this, inRoutine, null, null); }
		#endregion

		#region Invoke
		public void Invoke(string inMethodName, float inTime) => StubEngine.AddInvoke(this, inMethodName, inTime, -1f);
		public void InvokeRepeating(string inMethodName, float inTime, float inRepeatRate) => StubEngine.AddInvoke(this, inMethodName, inTime, inRepeatRate);
		public void CancelInvoke() => StubEngine.CancelInvoke(this, null);
		public void CancelInvoke(string inMethodName) => StubEngine.CancelInvoke(this, inMethodName);
		#endregion

	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> _Stack = new Stack<IEnumerator>();
		internal readonly IEnumerator _Root;
		internal MonoBehaviour _Owner;
		internal object _Waiting;
		internal double _WakeTime;
		internal bool _Done;
		internal string _MethodName;
		internal int _YieldFrame;
		internal Coroutine(MonoBehaviour inOwner, IEnumerator inRoutine) { _Owner = inOwner; _Root = inRoutine; _Stack.Push(inRoutine); }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float inSeconds) { m_Seconds = inSeconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float _WaitUntil = -1f;
		internal float waitTime { get; set; }
		public WaitForSecondsRealtime(float inTime) { waitTime = inTime; }
		public override bool keepWaiting
		{
			get
			{
				if (_WaitUntil < 0f) _WaitUntil = Time.realtimeSinceStartup + waitTime;
				bool wait = Time.realtimeSinceStartup < _WaitUntil;
				if (!wait) _WaitUntil = -1f;
				return wait;
			}
		}
		public override void Reset() { _WaitUntil = -1f; }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> _Predicate;
		public WaitUntil(Func<bool> inPredicate) { _Predicate = inPredicate; }
		public override bool keepWaiting => !_Predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> _Predicate;
		public WaitWhile(Func<bool> inPredicate) { _Predicate = inPredicate; }
		public override bool keepWaiting => _Predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool _IsDone;
		internal float _Progress;
		public bool isDone => _IsDone;
		public float progress => _Progress;
		public bool allowSceneActivation { get; set; } = true;
		/// <summary>
		/// A plain event: a handler added after Complete has run is never called, while Unity
		/// invokes a handler at once if it is added when the operation is already done.
		/// </summary>
		public event Action<AsyncOperation> completed;
		internal void Complete() { _IsDone = true; _Progress = 1f; completed?.Invoke(this); }
	}
}
