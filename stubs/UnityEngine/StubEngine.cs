// Stand-in for the Unity engine loop: object registry, script lifecycle by reflection, coroutines, Invoke,
// destroy queue, cloning and scene switches. Stub is the small entry a host uses to drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>The host's entry: register scene builders, load the first scene, step frames.</summary>
	public static class Stub
	{
		/// <summary>Registers the code that builds a scene, as the scene file would. Its order is the build index.</summary>
		public static void RegisterScene(string inName, Action inBuild) => StubEngine.RegisterScene(inName, inBuild);
		/// <summary>Loads a scene now, as the player does with the first scene of the build.</summary>
		public static void Begin(string inScene) => StubEngine.LoadSceneNow(inScene);
		/// <summary>Runs one frame of deltaTime 1/FrameRate.</summary>
		public static void Step() => StubEngine.Step();
		public static void Step(int inFrames) { for (int i = 0; i < inFrames; i++) StubEngine.Step(); }
		public static int FrameRate { get; set; } = 60;
		/// <summary>Creates a GameObject that is an asset (a prefab): it is never awoken, updated or found.</summary>
		public static GameObject Prefab(string inName)
		{
			StubEngine.sCreatingAsset = true;
			try { return new GameObject(inName); }
			finally { StubEngine.sCreatingAsset = false; }
		}
		/// <summary>Builds objects as a scene does: their Awake and OnEnable run when the build returns, in execution order.</summary>
		public static void Build(Action inBuild) { using (StubEngine.Defer()) inBuild(); }
		/// <summary>Destroys every object and forgets every scene, timer and key, for a fresh start.</summary>
		public static void Reset() => StubEngine.Reset();
		public static bool QuitRequested => StubEngine.sQuitRequested;
	}

	internal static class StubEngine
	{
		internal static bool sCreatingAsset;
		internal static bool sQuitRequested;
		static readonly List<Object> sObjects = new List<Object>();
		static readonly List<Behaviour> sBehaviours = new List<Behaviour>();
		static readonly List<Behaviour> sPendingStart = new List<Behaviour>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<(Object obj, float time)> sDestroyQueue = new List<(Object, float)>();
		static readonly List<InvokeEntry> sInvokes = new List<InvokeEntry>();
		static readonly List<GameObject> sDeferred = new List<GameObject>();
		static int sDeferDepth;
		static long sSeq;

		class InvokeEntry { public MonoBehaviour Owner; public string Method; public float Time; public float Repeat; }
		internal sealed class State { public bool Awoken, Enabled, Started; public int Order; public long Seq; }
		static readonly ConditionalWeakTable<Behaviour, State> sStates = new ConditionalWeakTable<Behaviour, State>();
		internal static State StateOf(Behaviour b) => sStates.GetValue(b, _ => new State());
		internal static bool HasEnabled(Behaviour b) => StateOf(b).Enabled;

		#region Registry
		internal static void Register(Object inObj)
		{
			sObjects.Add(inObj);
			if (inObj is Behaviour b)
			{
				State s = StateOf(b);
				s.Order = ExecutionOrder(b.GetType());
				s.Seq = ++sSeq;
				int i = sBehaviours.Count;
				while (i > 0 && StateOf(sBehaviours[i - 1]).Order > s.Order) i--;
				sBehaviours.Insert(i, b);
			}
		}

		static readonly Dictionary<Type, int> sOrders = new Dictionary<Type, int>();
		static int ExecutionOrder(Type inType)
		{
			if (!sOrders.TryGetValue(inType, out int order))
			{
				DefaultExecutionOrder a = (DefaultExecutionOrder)inType.GetCustomAttribute(typeof(DefaultExecutionOrder), true);
				sOrders[inType] = order = a?.order ?? 0;
			}
			return order;
		}

		internal static IEnumerable<Object> Find(Type inType, bool inIncludeInactive)
		{
			foreach (Object o in sObjects.ToArray())
			{
				if (o._Destroyed || !inType.IsInstanceOfType(o)) continue;
				GameObject go = o as GameObject ?? (o as Component)?.gameObject;
				if (go != null && (go._IsAsset || !inIncludeInactive && !go.activeInHierarchy)) continue;
				yield return o;
			}
		}

		internal static IEnumerable<GameObject> LiveGameObjects() => sObjects.OfType<GameObject>().Where(g => !g._Destroyed && !g._IsAsset).ToArray();
		#endregion

		#region Lifecycle
		internal sealed class DeferScope : IDisposable
		{
			public void Dispose()
			{
				if (--sDeferDepth > 0) return;
				List<GameObject> roots = new List<GameObject>(sDeferred);
				sDeferred.Clear();
				Activate(roots);
			}
		}
		internal static IDisposable Defer() { sDeferDepth++; return new DeferScope(); }

		internal static void ComponentAdded(Component inComponent)
		{
			if (!(inComponent is Behaviour) || !inComponent.gameObject.activeInHierarchy) return;
			if (sDeferDepth > 0) { sDeferred.Add(inComponent.gameObject); return; }
			Activate(new[] { inComponent.gameObject }, inComponent as Behaviour);
		}

		internal static void ActiveChanged(GameObject inGO, bool inNowActive)
		{
			if (inNowActive)
			{
				if (sDeferDepth > 0) sDeferred.Add(inGO);
				else Activate(new[] { inGO });
				return;
			}
			foreach (GameObject g in inGO.SelfAndDescendants(true).ToList())
				foreach (Behaviour b in g._Components.OfType<Behaviour>().ToList())
				{
					if (b is MonoBehaviour m) StopAllCoroutines(m);
					State s = StateOf(b);
					if (s.Enabled) { s.Enabled = false; Call(b, "OnDisable"); }
				}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			State s = StateOf(b);
			if (!s.Awoken || b._Destroyed || !b.gameObject.activeInHierarchy) return;
			if (b.m_Enabled && !s.Enabled) { s.Enabled = true; Call(b, "OnEnable"); }
			else if (!b.m_Enabled && s.Enabled) { s.Enabled = false; Call(b, "OnDisable"); }
		}

		static void Activate(IEnumerable<GameObject> inRoots, Behaviour inOnly = null)
		{
			List<Behaviour> list = inOnly != null ? new List<Behaviour> { inOnly }
				: inRoots.Where(r => !r._Destroyed).SelectMany(r => r.SelfAndDescendants(false)).Distinct()
					.SelectMany(g => g._Components.OfType<Behaviour>()).ToList();
			list = list.OrderBy(b => StateOf(b).Order).ThenBy(b => StateOf(b).Seq).ToList();
			foreach (Behaviour b in list)
			{
				if (b._Destroyed || !b.gameObject.activeInHierarchy) continue;
				State s = StateOf(b);
				if (!s.Awoken)
				{
					s.Awoken = true;
					if (!s.Started) sPendingStart.Add(b);
					Call(b, "Awake");
				}
				if (b.m_Enabled && !s.Enabled && !b._Destroyed && b.gameObject.activeInHierarchy)
				{
					s.Enabled = true;
					Call(b, "OnEnable");
				}
			}
		}

		static void RunPendingStarts()
		{
			while (true)
			{
				List<Behaviour> ready = sPendingStart.Where(b => !b._Destroyed && StateOf(b).Enabled).OrderBy(b => StateOf(b).Order).ThenBy(b => StateOf(b).Seq).ToList();
				sPendingStart.RemoveAll(b => b._Destroyed || StateOf(b).Enabled);
				if (ready.Count == 0) return;
				foreach (Behaviour b in ready)
				{
					State s = StateOf(b);
					if (s.Started || b._Destroyed) continue;
					s.Started = true;
					if (!s.Enabled) { sPendingStart.Add(b); s.Started = false; continue; }
					object r = Call(b, "Start");
					if (r is IEnumerator e && b is MonoBehaviour m && m.gameObject.activeInHierarchy) StartCoroutine(m, e);
				}
			}
		}

		static void CallAll(string inMethod)
		{
			foreach (Behaviour b in sBehaviours.ToArray())
			{
				if (b._Destroyed) continue;
				State s = StateOf(b);
				if (!s.Started || !s.Enabled) continue;
				Call(b, inMethod);
			}
		}

		/// <summary>Calls a message method on one script the way Unity does: any visibility, the most derived declaration wins.</summary>
		internal static object Call(Object inTarget, string inMethod, object inArg = null, bool inHasArg = false)
		{
			MethodInfo m = FindMethod(inTarget.GetType(), inMethod);
			if (m == null) return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? Array.Empty<object>() : new[] { inArg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			if (ps.Length > 1) return null;
			try { return m.Invoke(inTarget, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return null;
		}

		static readonly Dictionary<(Type, string), MethodInfo> sMethods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo FindMethod(Type inType, string inName)
		{
			if (sMethods.TryGetValue((inType, inName), out MethodInfo found)) return found;
			for (Type t = inType; t != null && t != typeof(Object); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == inName && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
				if (found != null) break;
			}
			sMethods[(inType, inName)] = found;
			return found;
		}

		/// <summary>Messages are not sent to inactive objects.</summary>
		internal static bool SendMessageTo(GameObject inGO, string inMethod, object inValue)
		{
			bool any = false;
			if (!inGO.activeInHierarchy) return false;
			foreach (MonoBehaviour m in inGO._Components.OfType<MonoBehaviour>().ToList())
			{
				if (m._Destroyed) continue;
				MethodInfo mi = FindMethod(m.GetType(), inMethod);
				if (mi == null) continue;
				any = true;
				Call(m, inMethod, inValue, true);
			}
			return any;
		}
		#endregion

		#region Destroy
		internal static void QueueDestroy(Object inObj, float inDelay) => sDestroyQueue.Add((inObj, Time.time + inDelay));

		internal static void DestroyNow(Object inObj)
		{
			if ((object)inObj == null || inObj._Destroyed) return;
			switch (inObj)
			{
				case GameObject go:
					if (go.activeInHierarchy) ActiveChanged(go, false);
					foreach (Transform c in go.transform.Children.ToArray()) DestroyNow(c.gameObject);
					foreach (Component c in go._Components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
					go.transform.parent?.Children.Remove(go.transform);
					go.transform._Destroyed = true;
					go._Destroyed = true;
					sObjects.Remove(go.transform);
					sObjects.Remove(go);
					break;
				case Transform t:
					Debug.LogError("Destroying the transform component is not allowed.");
					break;
				case Component c:
					DestroyComponent(c);
					break;
				default:
					if (inObj is ScriptableObject) { Call(inObj, "OnDisable"); Call(inObj, "OnDestroy"); }
					inObj._Destroyed = true;
					sObjects.Remove(inObj);
					break;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c._Destroyed) return;
			if (c is Behaviour b)
			{
				State s = StateOf(b);
				if (b is MonoBehaviour m) StopAllCoroutines(m);
				if (s.Enabled) { s.Enabled = false; Call(b, "OnDisable"); }
				if (s.Awoken) Call(b, "OnDestroy");
				sBehaviours.Remove(b);
				CancelInvoke(b as MonoBehaviour, null);
			}
			c._Destroyed = true;
			c.gameObject._Components.Remove(c);
			sObjects.Remove(c);
		}

		static void ProcessDestroyQueue()
		{
			List<(Object obj, float time)> due = sDestroyQueue.Where(d => d.time <= Time.time).ToList();
			sDestroyQueue.RemoveAll(d => d.time <= Time.time);
			foreach ((Object obj, float _) in due) DestroyNow(obj);
		}
		#endregion

		#region Coroutines and Invoke
		static readonly object sNextFrame = new object();

		internal static Coroutine StartCoroutine(MonoBehaviour inOwner, IEnumerator inRoutine)
		{
			Coroutine c = new Coroutine(inOwner, inRoutine);
			sCoroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c._Done)
			{
				if (c._Owner._Destroyed) { Finish(c); return; }
				IEnumerator top = c._Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(c); return; }
				if (!moved)
				{
					c._Stack.Pop();
					if (c._Stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object y = top.Current;
				c._YieldFrame = Time.frameCount;
				switch (y)
				{
					case WaitForSeconds w: c._Waiting = w; c._WakeTime = Time.time + w.m_Seconds; return;
					case WaitForEndOfFrame _: c._Waiting = y; return;
					case WaitForFixedUpdate _: c._Waiting = y; return;
					case Coroutine other: if (other._Done) continue; c._Waiting = other; return;
					case AsyncOperation op: if (op.isDone) continue; c._Waiting = op; return;
					case IEnumerator nested: c._Stack.Push(nested); continue;
					default: c._Waiting = sNextFrame; return;
				}
			}
		}

		static void Finish(Coroutine c) { c._Done = true; sCoroutines.Remove(c); }

		enum Phase { Fixed, Update, EndOfFrame }
		static void ResumeCoroutines(Phase inPhase)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (c._Done) continue;
				if (c._Owner._Destroyed) { Finish(c); continue; }
				object w = c._Waiting;
				bool ready = inPhase switch
				{
					Phase.Fixed => w is WaitForFixedUpdate,
					Phase.EndOfFrame => w is WaitForEndOfFrame,
					_ => w == sNextFrame && Time.frameCount > c._YieldFrame
						|| w is WaitForSeconds && Time.time >= c._WakeTime && Time.frameCount > c._YieldFrame
						|| w is Coroutine other && other._Done
						|| w is AsyncOperation op && op.isDone,
				};
				if (ready) { c._Waiting = null; Advance(c); }
			}
		}

		internal static void StopCoroutine(MonoBehaviour inOwner, Coroutine inCoroutine, IEnumerator inRoutine, string inMethod)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
				if (c._Owner == inOwner && (c == inCoroutine || inRoutine != null && c._Root == inRoutine || inMethod != null && c._Root?.GetType().Name.Contains("<" + inMethod + ">") == true))
					Finish(c);
		}

		internal static void StopAllCoroutines(MonoBehaviour inOwner)
		{
			foreach (Coroutine c in sCoroutines.ToArray()) if (ReferenceEquals(c._Owner, inOwner)) Finish(c);
		}

		internal static void AddInvoke(MonoBehaviour inOwner, string inMethod, float inTime, float inRepeat)
			=> sInvokes.Add(new InvokeEntry { Owner = inOwner, Method = inMethod, Time = Time.time + inTime, Repeat = inRepeat });
		internal static void CancelInvoke(MonoBehaviour inOwner, string inMethod) => sInvokes.RemoveAll(i => ReferenceEquals(i.Owner, inOwner) && (inMethod == null || i.Method == inMethod));
		internal static bool IsInvoking(MonoBehaviour inOwner, string inMethod) => sInvokes.Any(i => ReferenceEquals(i.Owner, inOwner) && (inMethod == null || i.Method == inMethod));

		static void RunInvokes()
		{
			foreach (InvokeEntry i in sInvokes.ToArray())
			{
				if (i.Time > Time.time || !sInvokes.Contains(i)) continue;
				if (i.Owner._Destroyed) { sInvokes.Remove(i); continue; }
				if (i.Repeat > 0) i.Time += i.Repeat; else sInvokes.Remove(i);
				// A method name that is not found is skipped silently here; Unity logs an error
				// that the invoked method couldn't be called.
				Call(i.Owner, i.Method);
			}
		}
		#endregion

		#region Frame loop
		internal static void Step()
		{
			Time.BeginFrame(1f / Stub.FrameRate);
			RunPendingStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				Time.BeginFixed();
				CallAll("FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				ResumeCoroutines(Phase.Fixed);
				Time.EndFixed();
			}
			RunInvokes();
			CallAll("Update");
			ResumeCoroutines(Phase.Update);
			CallAll("LateUpdate");
			Application.BeforeRender();
			ResumeCoroutines(Phase.EndOfFrame);
			ProcessDestroyQueue();
			ProcessSceneLoads();
		}

		internal static void Reset()
		{
			foreach (GameObject g in sObjects.OfType<GameObject>().Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
			foreach (Object o in sObjects.ToList()) DestroyNow(o);
			sObjects.Clear(); sBehaviours.Clear(); sPendingStart.Clear(); sCoroutines.Clear(); sDestroyQueue.Clear(); sInvokes.Clear(); sDeferred.Clear();
			sDeferDepth = 0; sQuitRequested = false;
			sPendingLoads.Clear(); sScenes.Clear(); sBuilders.Clear();
			SceneManager.ResetState();
			Time.ResetState();
			Application.ResetState();
			Random.InitState(0);
			Input.ResetState();
			Physics.ResetState();
			Rewired.ReInput.ResetState();
			AudioListener.ResetState();
		}
		#endregion

		#region Scenes
		static readonly List<string> sScenes = new List<string>();
		static readonly Dictionary<string, Action> sBuilders = new Dictionary<string, Action>();
		sealed class PendingLoad { public string Name; public AsyncOperation Op; }
		static readonly List<PendingLoad> sPendingLoads = new List<PendingLoad>();

		internal static void RegisterScene(string inName, Action inBuild)
		{
			if (!sScenes.Contains(inName)) sScenes.Add(inName);
			sBuilders[inName] = inBuild;
		}
		internal static int BuildIndexOf(string inName) => sScenes.IndexOf(inName);

		internal static AsyncOperation QueueLoad(string inName, bool inAsync)
		{
			PendingLoad p = new PendingLoad { Name = inName, Op = inAsync ? new AsyncOperation() : null };
			sPendingLoads.Add(p);
			return p.Op;
		}

		static void ProcessSceneLoads()
		{
			foreach (PendingLoad p in sPendingLoads.ToArray())
			{
				if (p.Op != null)
				{
					// Whatever the scene, an async load reports progress 0.9 after one frame and
					// activates on a later frame once allowSceneActivation is true; Unity's
					// progress follows the real loading.
					if (p.Op._Progress < 0.9f) { p.Op._Progress = 0.9f; continue; }
					if (!p.Op.allowSceneActivation) continue;
				}
				sPendingLoads.Remove(p);
				LoadSceneNow(p.Name);
				// Unity's legacy message: after a scene replaces the others, every active script hears OnLevelWasLoaded(buildIndex), before Start.
				foreach (Behaviour b in sBehaviours.ToArray())
					if (!b._Destroyed && StateOf(b).Awoken && b.gameObject.activeInHierarchy) Call(b, "OnLevelWasLoaded", SceneManager.GetActiveScene().buildIndex, true);
				p.Op?.Complete();
			}
		}

		internal static void LoadSceneNow(string inName)
		{
			foreach (GameObject g in LiveGameObjects().Where(g => g.transform.parent == null && !g.scene.IsDontDestroyOnLoad).ToList())
				DestroyNow(g);
			Scene s = SceneManager.Loaded(inName, BuildIndexOf(inName));
			// A name with no registered builder still clears the old scene and loads an empty one,
			// where Unity logs an error and loads nothing for a scene not in the build.
			Debug.Log($"[Scene] Loading '{inName}'" + (sBuilders.ContainsKey(inName) ? "" : " (no builder: empty scene)"));
			using (Defer())
				if (sBuilders.TryGetValue(inName, out Action build)) build();
			SceneManager.RaiseLoaded(s);
		}
		#endregion

		#region Cloning
		internal static Object Clone(Object inOriginal, Transform inParent, bool inWorldStays, Vector3? inPos, Quaternion? inRot)
		{
			if ((object)inOriginal == null || inOriginal._Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			bool wasAsset = sCreatingAsset;
			sCreatingAsset = false;
			try
			{
				GameObject srcGO = inOriginal as GameObject ?? (inOriginal as Component)?.gameObject;
				if (srcGO == null) return CloneAsset(inOriginal);
				using (Defer())
				{
					Dictionary<Object, Object> map = new Dictionary<Object, Object>();
					GameObject root = CloneHierarchy(srcGO, map);
					foreach (KeyValuePair<Object, Object> kv in map.ToList())
						if (kv.Key is Component c) CopyFields(c, kv.Value, map, 0);
					root.name = srcGO.name + "(Clone)";
					root.transform.localPosition = srcGO.transform.localPosition;
					root.transform.localRotation = srcGO.transform.localRotation;
					root.transform.localScale = srcGO.transform.localScale;
					if (inParent != null) root.transform.SetParent(inParent, inWorldStays);
					if (inPos.HasValue) root.transform.position = inPos.Value;
					if (inRot.HasValue) root.transform.rotation = inRot.Value;
					if (root.activeInHierarchy) sDeferred.Add(root);
					return inOriginal is GameObject ? root : map[inOriginal];
				}
			}
			finally { sCreatingAsset = wasAsset; }
		}

		static GameObject CloneHierarchy(GameObject inSrc, Dictionary<Object, Object> ioMap)
		{
			GameObject dst = new GameObject(inSrc.name);
			dst._ActiveSelf = inSrc._ActiveSelf;
			dst.tag = inSrc.tag;
			dst.layer = inSrc.layer;
			if (inSrc.transform is RectTransform) dst.AddComponent<RectTransform>();
			ioMap[inSrc] = dst;
			ioMap[inSrc.transform] = dst.transform;
			foreach (Component c in inSrc._Components)
			{
				if (c is Transform || c._Destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.Attach(dst);
				dst._Components.Add(n);
				Register(n);
				ioMap[c] = n;
			}
			foreach (Transform child in inSrc.transform.Children)
			{
				GameObject cc = CloneHierarchy(child.gameObject, ioMap);
				cc.transform.SetParent(dst.transform, false);
			}
			return dst;
		}

		static Object CloneAsset(Object inOriginal)
		{
			Object copy = inOriginal is ScriptableObject ? ScriptableObject.CreateInstanceUnawoken(inOriginal.GetType()) : (Object)Activator.CreateInstance(inOriginal.GetType(), true);
			CopyFields(inOriginal, copy, new Dictionary<Object, Object>(), 0);
			copy.name = inOriginal.name + "(Clone)";
			if (copy is ScriptableObject) { Call(copy, "Awake"); Call(copy, "OnEnable"); }
			return copy;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true);
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type inType)
		{
			for (Type t = inType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f)) yield return f;
		}

		/// <summary>
		/// A script's serialized data never holds null for a string, array, list or [Serializable] class: the
		/// serializer fills them (empty, or a new instance), as a scene or a newly added script has them.
		/// </summary>
		internal static void FillSerializedDefaults(object inObj, int inDepth)
		{
			if (inDepth > 7) return;
			foreach (FieldInfo f in SerializedFields(inObj.GetType()))
			{
				if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
				object v = f.GetValue(inObj);
				Type t = f.FieldType;
				if (v != null)
				{
					if (IsSerializableClass(t)) FillSerializedDefaults(v, inDepth + 1);
					continue;
				}
				if (t == typeof(string)) v = "";
				else if (t.IsArray && t.GetArrayRank() == 1) v = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
				else if (IsSerializableClass(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				{
					v = Activator.CreateInstance(t, true);
					FillSerializedDefaults(v, inDepth + 1);
				}
				if (v != null) f.SetValue(inObj, v);
			}
		}

		static bool IsSerializableClass(Type t) => t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
			&& t != typeof(string) && !t.IsArray && !t.IsGenericTypeDefinition && !(t.Namespace ?? "").StartsWith("System") && t.IsDefined(typeof(SerializableAttribute), false);

		static void CopyFields(object inSrc, object inDst, Dictionary<Object, Object> inMap, int inDepth)
		{
			foreach (FieldInfo f in SerializedFields(inSrc.GetType()))
			{
				if (TryCopyValue(f.GetValue(inSrc), f.FieldType, inMap, inDepth, out object v)) f.SetValue(inDst, v);
			}
		}

		static bool TryCopyValue(object v, Type inType, Dictionary<Object, Object> inMap, int inDepth, out object outValue)
		{
			outValue = v;
			if (v == null) return true;
			Type t = v.GetType();
			if (v is Object o) { if (inMap.TryGetValue(o, out Object m)) outValue = m; return true; }
			if (t.IsPrimitive || t.IsEnum || v is string) return true;
			if (inDepth > 10) return false;
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) if (TryCopyValue(a.GetValue(i), t.GetElementType(), inMap, inDepth + 1, out object e)) n.SetValue(e, i);
				outValue = n;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)v;
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object item in l) n.Add(TryCopyValue(item, t.GetGenericArguments()[0], inMap, inDepth + 1, out object e) ? e : null);
				outValue = n;
				return true;
			}
			if (t.IsValueType)
			{
				if (t.Namespace == "UnityEngine") return true;
				object copy = v;
				CopyFields(v, copy, inMap, inDepth + 1);
				outValue = copy;
				return true;
			}
			if (!t.IsDefined(typeof(SerializableAttribute), false)) return false;
			object inst = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, inst, inMap, inDepth + 1);
			outValue = inst;
			return true;
		}
		#endregion
	}
}
