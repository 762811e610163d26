// Stand-in for UnityEngine (core module): Object with Unity's null semantics, cloning, finding and destroying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum FindObjectsSortMode { None, InstanceID }
	public enum FindObjectsInactive { Exclude, Include }

	public class Object
	{
		static int sNextID = 1;
		[NonSerialized] internal int _InstanceID;
		[NonSerialized] internal bool _Destroyed;
		[NonSerialized] string _Name = "";

		public Object() { _InstanceID = sNextID++; }

		public string name
		{
			get => this is Component c && c.gameObject != null ? c.gameObject.name : _Name;
			set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else _Name = value ?? ""; }
		}
		public int GetInstanceID() => _InstanceID;
		public override string ToString() => $"{name} ({GetType().Name})";
		public override int GetHashCode() => _InstanceID;
		public override bool Equals(object o) => o is Object u ? this == u : o == null && _Destroyed;

		internal bool IsAlive => !_Destroyed;
		static bool Alive(Object o) => (object)o != null && !o._Destroyed;

		public static bool operator ==(Object x, Object y)
		{
			bool ax = Alive(x), ay = Alive(y);
			if (!ax || !ay) return ax == ay;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object o) => Alive(o);

		#region Destroy
		public static void Destroy(Object inObj) => Destroy(inObj, 0f);
		public static void Destroy(Object inObj, float inDelay)
		{
			if (!Alive(inObj)) return;
			StubEngine.QueueDestroy(inObj, inDelay);
		}
		public static void DestroyImmediate(Object inObj) => StubEngine.DestroyNow(inObj);
		/// <summary>
		/// inAllowAssets is ignored and both overloads destroy the same way, while Unity uses it to
		/// allow or refuse destroying assets.
		/// </summary>
		public static void DestroyImmediate(Object inObj, bool inAllowAssets) => StubEngine.DestroyNow(inObj);
		public static void DontDestroyOnLoad(Object inObj)
		{
			GameObject go = inObj as GameObject ?? (inObj as Component)?.gameObject;
			if (go == null) return;
			go.transform.root.gameObject.MoveToScene(SceneManagement.Scene.DontDestroyOnLoadScene);
		}
		#endregion

		#region Find
		public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);
		public static T FindObjectOfType<T>(bool inIncludeInactive) where T : Object => (T)StubEngine.Find(typeof(T), inIncludeInactive).FirstOrDefault();
		public static Object FindObjectOfType(Type inType) => StubEngine.Find(inType, false).FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object => StubEngine.Find(typeof(T), false).Cast<T>().ToArray();
		public static T[] FindObjectsOfType<T>(bool inIncludeInactive) where T : Object => StubEngine.Find(typeof(T), inIncludeInactive).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type inType) => StubEngine.Find(inType, false).ToArray();
		/// <summary>
		/// inSort is ignored, so InstanceID gives the same order as None, while Unity sorts the
		/// result by instance ID for that mode.
		/// </summary>
		public static T[] FindObjectsByType<T>(FindObjectsSortMode inSort) where T : Object => FindObjectsOfType<T>();
		public static T[] FindObjectsByType<T>(FindObjectsInactive inInactive, FindObjectsSortMode inSort) where T : Object => FindObjectsOfType<T>(inInactive == FindObjectsInactive.Include);
		public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>();
		public static T FindFirstObjectByType<T>(FindObjectsInactive inInactive) where T : Object => FindObjectOfType<T>(inInactive == FindObjectsInactive.Include);
		public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();
		public static T FindAnyObjectByType<T>(FindObjectsInactive inInactive) where T : Object => FindObjectOfType<T>(inInactive == FindObjectsInactive.Include);
		#endregion

		#region Instantiate
		public static T Instantiate<T>(T inOriginal) where T : Object => (T)StubEngine.Clone(inOriginal, null, false, null, null);
		public static T Instantiate<T>(T inOriginal, Transform inParent) where T : Object => (T)StubEngine.Clone(inOriginal, inParent, false, null, null);
		public static T Instantiate<T>(T inOriginal, Transform inParent, bool inWorldPositionStays) where T : Object => (T)StubEngine.Clone(inOriginal, inParent, inWorldPositionStays, null, null);
		public static T Instantiate<T>(T inOriginal, Vector3 inPos, Quaternion inRot) where T : Object => (T)StubEngine.Clone(inOriginal, null, false, inPos, inRot);
		public static T Instantiate<T>(T inOriginal, Vector3 inPos, Quaternion inRot, Transform inParent) where T : Object => (T)StubEngine.Clone(inOriginal, inParent, false, inPos, inRot);
		public static Object Instantiate(Object inOriginal) => StubEngine.Clone(inOriginal, null, false, null, null);
		public static Object Instantiate(Object inOriginal, Vector3 inPos, Quaternion inRot) => StubEngine.Clone(inOriginal, null, false, inPos, inRot);
		#endregion
	}
}
