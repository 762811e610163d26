// Stand-in for UnityEngine (core module): GameObject, Component, Behaviour and the attributes Unity reads off components.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> _Components = new List<Component>();
		[NonSerialized] internal bool _ActiveSelf = true;
		/// <summary>A prefab or other asset: never awoken, updated or found.</summary>
		[NonSerialized] internal bool _IsAsset;
		[NonSerialized] internal Scene _Scene;
		[NonSerialized] Transform _Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string inName) : this(inName, null) { }
		public GameObject(string inName, params Type[] inComponents)
		{
			name = inName;
			_IsAsset = StubEngine.sCreatingAsset;
			_Transform = new Transform();
			_Transform.Attach(this);
			_Components.Add(_Transform);
			_Scene = SceneManager.GetActiveScene();
			StubEngine.Register(this);
			if (inComponents != null) foreach (Type t in inComponents) AddComponent(t);
		}

		public Transform transform => _Transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is accepted here, whereas Unity throws when the tag is not defined in its tag
		/// manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any number is kept here, whereas Unity allows only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public Scene scene => _Scene;
		public bool activeSelf => _ActiveSelf;
		public bool activeInHierarchy => !_Destroyed && !_IsAsset && _ActiveSelf && (_Transform.parent == null || _Transform.parent.gameObject.activeInHierarchy);
		[Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }
		public bool CompareTag(string inTag) => tag == inTag;

		internal void MoveToScene(Scene inScene)
		{
			_Scene = inScene;
			foreach (Transform c in _Transform.Children) c.gameObject.MoveToScene(inScene);
		}

		public void SetActive(bool value)
		{
			if (_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (was != now) StubEngine.ActiveChanged(this, now);
		}

		#region Components
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type inType)
		{
			if (inType == typeof(Transform)) return _Transform;
			if (inType == typeof(RectTransform))
			{
				if (!(_Transform is RectTransform))
				{
					Transform old = _Transform;
					_Transform = new RectTransform();
					_Transform.Attach(this);
					_Transform.TakeOver(old);
					_Components[_Components.IndexOf(old)] = _Transform;
					old._Destroyed = true;
					StubEngine.Register(_Transform);
				}
				return _Transform;
			}
			foreach (RequireComponent req in inType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			Component c = (Component)Activator.CreateInstance(inType, true);
			StubEngine.FillSerializedDefaults(c, 0);
			c.Attach(this);
			_Components.Add(c);
			StubEngine.Register(c);
			StubEngine.ComponentAdded(c);
			return c;
		}

		public Component GetComponent(Type inType) => _Components.FirstOrDefault(c => c.IsAlive && inType.IsInstanceOfType(c));
		public Component GetComponent(string inTypeName) => _Components.FirstOrDefault(c => c.IsAlive && c.GetType().Name == inTypeName);
		public T GetComponent<T>() => (T)(object)_Components.FirstOrDefault(c => c.IsAlive && c is T);
		internal bool TryGetComponent<T>(out T outComponent) { outComponent = GetComponent<T>(); return outComponent != null; }
		public bool TryGetComponent(Type inType, out Component outComponent) { outComponent = GetComponent(inType); return outComponent != null; }
		public T[] GetComponents<T>() => _Components.Where(c => c.IsAlive).OfType<T>().ToArray();
		public void GetComponents<T>(List<T> outList) { outList.Clear(); outList.AddRange(GetComponents<T>()); }
		public Component[] GetComponents(Type inType) => _Components.Where(c => c.IsAlive && inType.IsInstanceOfType(c)).ToArray();

		internal IEnumerable<GameObject> SelfAndDescendants(bool inIncludeInactive)
		{
			if (!inIncludeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform c in _Transform.Children.ToArray())
				foreach (GameObject g in c.gameObject.SelfAndDescendants(inIncludeInactive)) yield return g;
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool inIncludeInactive)
		{
			// Unity always searches the object it is called on, active or not.
			if (!inIncludeInactive && !activeInHierarchy) return GetComponent<T>();
			foreach (GameObject g in SelfAndDescendants(inIncludeInactive))
			{
				T t = g.GetComponent<T>();
				if (t != null) return t;
			}
			return default;
		}
		public Component GetComponentInChildren(Type inType) => GetComponentInChildren(inType, false);
		public Component GetComponentInChildren(Type inType, bool inIncludeInactive)
			=> !inIncludeInactive && !activeInHierarchy ? GetComponent(inType) : SelfAndDescendants(inIncludeInactive).Select(g => g.GetComponent(inType)).FirstOrDefault(c => c != null);
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool inIncludeInactive) => SelfAndDescendants(inIncludeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		public void GetComponentsInChildren<T>(bool inIncludeInactive, List<T> outList) { outList.Clear(); outList.AddRange(GetComponentsInChildren<T>(inIncludeInactive)); }
		public void GetComponentsInChildren<T>(List<T> outList) => GetComponentsInChildren(false, outList);
		public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
		public T GetComponentInParent<T>(bool inIncludeInactive)
		{
			for (Transform t = _Transform; t != null; t = t.parent)
			{
				if (!inIncludeInactive && !t.gameObject.activeInHierarchy) continue;
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default;
		}
		internal T[] GetComponentsInParent<T>(bool inIncludeInactive = false)
		{
			List<T> all = new List<T>();
			for (Transform t = _Transform; t != null; t = t.parent)
				if (inIncludeInactive || t.gameObject.activeInHierarchy) all.AddRange(t.gameObject.GetComponents<T>());
			return all.ToArray();
		}
		#endregion

		#region Messages
		public void SendMessage(string inMethod) => SendMessage(inMethod, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string inMethod, object inValue) => SendMessage(inMethod, inValue, SendMessageOptions.RequireReceiver);
		public void SendMessage(string inMethod, SendMessageOptions inOptions) => SendMessage(inMethod, null, inOptions);
		public void SendMessage(string inMethod, object inValue, SendMessageOptions inOptions)
		{
			if (!StubEngine.SendMessageTo(this, inMethod, inValue) && inOptions == SendMessageOptions.RequireReceiver)
				Debug.LogError($"SendMessage {inMethod} has no receiver!");
		}
		public void BroadcastMessage(string inMethod) => BroadcastMessage(inMethod, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string inMethod, object inValue) => BroadcastMessage(inMethod, inValue, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string inMethod, SendMessageOptions inOptions) => BroadcastMessage(inMethod, null, inOptions);
		public void BroadcastMessage(string inMethod, object inValue, SendMessageOptions inOptions)
		{
			bool any = false;
			foreach (GameObject g in SelfAndDescendants(false).ToList()) any |= StubEngine.SendMessageTo(g, inMethod, inValue);
			if (!any && inOptions == SendMessageOptions.RequireReceiver) Debug.LogError($"BroadcastMessage {inMethod} has no receiver!");
		}
		internal void SendMessageUpwards(string inMethod, object inValue = null, SendMessageOptions inOptions = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (Transform t = _Transform; t != null; t = t.parent) any |= StubEngine.SendMessageTo(t.gameObject, inMethod, inValue);
			if (!any && inOptions == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessageUpwards {inMethod} has no receiver!");
		}
		#endregion

		#region Find
		public static GameObject Find(string inName)
		{
			if (inName.Contains('/'))
			{
				string[] parts = inName.Trim('/').Split('/');
				foreach (GameObject root in StubEngine.LiveGameObjects().Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0]))
				{
					Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
					if (parts.Length == 1) return root;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return StubEngine.LiveGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == inName);
		}
		/// <summary>
		/// A tag that is not defined just gives null here, whereas Unity throws for it.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string inTag) => StubEngine.LiveGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == inTag);
		public static GameObject FindWithTag(string inTag) => FindGameObjectWithTag(inTag);
		/// <summary>
		/// A tag that is not defined gives an empty array here, whereas Unity throws for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string inTag) => StubEngine.LiveGameObjects().Where(g => g.activeInHierarchy && g.tag == inTag).ToArray();
		#endregion
	}

	public class Component : Object
	{
		[NonSerialized] GameObject _GameObject;
		internal virtual void Attach(GameObject inGO) { _GameObject = inGO; }

		public GameObject gameObject => _GameObject;
		public Transform transform => _GameObject?.transform;
		public string tag { get => _GameObject.tag; set => _GameObject.tag = value; }
		public bool CompareTag(string inTag) => _GameObject.CompareTag(inTag);

		public T GetComponent<T>() => _GameObject.GetComponent<T>();
		public Component GetComponent(Type inType) => _GameObject.GetComponent(inType);
		public Component GetComponent(string inTypeName) => _GameObject.GetComponent(inTypeName);
		public T[] GetComponents<T>() => _GameObject.GetComponents<T>();
		public void GetComponents<T>(List<T> outList) => _GameObject.GetComponents(outList);
		public Component[] GetComponents(Type inType) => _GameObject.GetComponents(inType);
		public T GetComponentInChildren<T>() => _GameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool inIncludeInactive) => _GameObject.GetComponentInChildren<T>(inIncludeInactive);
		public Component GetComponentInChildren(Type inType) => _GameObject.GetComponentInChildren(inType);
		public T[] GetComponentsInChildren<T>() => _GameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool inIncludeInactive) => _GameObject.GetComponentsInChildren<T>(inIncludeInactive);
		public void GetComponentsInChildren<T>(bool inIncludeInactive, List<T> outList) => _GameObject.GetComponentsInChildren(inIncludeInactive, outList);
		public void GetComponentsInChildren<T>(List<T> outList) => _GameObject.GetComponentsInChildren(outList);
		public T GetComponentInParent<T>() => _GameObject.GetComponentInParent<T>();
		public T GetComponentInParent<T>(bool inIncludeInactive) => _GameObject.GetComponentInParent<T>(inIncludeInactive);

		public void SendMessage(string inMethod) => _GameObject.SendMessage(inMethod);
		public void SendMessage(string inMethod, object inValue) => _GameObject.SendMessage(inMethod, inValue);
		public void SendMessage(string inMethod, SendMessageOptions inOptions) => _GameObject.SendMessage(inMethod, inOptions);
		public void SendMessage(string inMethod, object inValue, SendMessageOptions inOptions) => _GameObject.SendMessage(inMethod, inValue, inOptions);
	}

	public class Behaviour : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		public bool enabled
		{
			get => m_Enabled;
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				StubEngine.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy && StubEngine.HasEnabled(this);
	}

	#region Attributes read off components
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type inType) { m_Type0 = inType; }
		public RequireComponent(Type inType, Type inType2) { m_Type0 = inType; m_Type1 = inType2; }
		public RequireComponent(Type inType, Type inType2, Type inType3) { m_Type0 = inType; m_Type1 = inType2; m_Type2 = inType3; }
	}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultExecutionOrder : Attribute
	{
		internal int order { get; }
		public DefaultExecutionOrder(int inOrder) { order = inOrder; }
	}
	#endregion
}
