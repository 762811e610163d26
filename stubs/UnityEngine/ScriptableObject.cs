// Stand-in for UnityEngine (core module): ScriptableObject, a data asset with Awake/OnEnable on creation.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type inType)
		{
			ScriptableObject so = CreateInstanceUnawoken(inType);
			StubEngine.Call(so, "Awake");
			StubEngine.Call(so, "OnEnable");
			return so;
		}
		internal static ScriptableObject CreateInstanceUnawoken(Type inType)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(inType, true);
			StubEngine.FillSerializedDefaults(so, 0);
			StubEngine.Register(so);
			return so;
		}
	}
}
