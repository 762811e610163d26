using UnityEngine;

/// <summary>
/// The K.Unity helpers as GameObject extension methods. Global, so callers with or without `using K;` reach them.
/// </summary>
public static class KUnityExtensions
{
	public static string GetHierarchicalName(this GameObject inGO)
	{
		return K.Unity.GetHierarchicalName(inGO);
	}

	public static T GetChildComponentRecursive<T>(this GameObject inGO, string inChildName) where T : Component
	{
		return K.Unity.GetChildComponentRecursive<T>(inGO, inChildName);
	}

	public static GameObject GetGameObjectChildRecursive(this GameObject inGO, string inChildName)
	{
		return K.Unity.GetGameObjectChildRecursive(inGO, inChildName);
	}
}
