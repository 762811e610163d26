using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace K
{
	/// <summary>
	/// GameObject helpers: hierarchy names for log lines and component lookups through the child hierarchy.
	/// The "Recursive" lookups search every descendant, inactive ones included; a name, where given, must match the child's name.
	/// </summary>
	public static class Unity
	{
		/// <summary>
		/// The "Root/Child/Leaf" path of the object, for log lines.
		/// </summary>
		public static string GetHierarchicalName(GameObject inGO)
		{
			if (inGO == null)
				return "null";

			StringBuilder lName = new StringBuilder(inGO.name);
			for (Transform t = inGO.transform.parent; t != null; t = t.parent)
				lName.Insert(0, t.name + "/");
			return lName.ToString();
		}

		public static T GetOrAddComponent<T>(GameObject inGO) where T : Component
		{
			T lComponent = inGO.GetComponent<T>();
			if (lComponent == null)
				lComponent = inGO.AddComponent<T>();
			return lComponent;
		}

		/// <summary>
		/// Every T on the descendants of inGO, not on inGO itself.
		/// </summary>
		public static List<T> GetChildComponentRecursiveAll<T>(GameObject inGO) where T : Component
		{
			List<T> lList = new List<T>();
			foreach (Transform lChild in inGO.transform)
			{
				lList.AddRange(lChild.GetComponents<T>());
				lList.AddRange(GetChildComponentRecursiveAll<T>(lChild.gameObject));
			}
			return lList;
		}

		/// <summary>
		/// The first T on inGO or, depth first, on its descendants; with a name, only on objects of that name.
		/// </summary>
		public static T GetThisOrChildComponentRecursive<T>(GameObject inGO, string inChildName = null) where T : Component
		{
			if (inChildName == null || inGO.name == inChildName)
			{
				T lComponent = inGO.GetComponent<T>();
				if (lComponent != null)
					return lComponent;
			}
			return GetChildComponentRecursive<T>(inGO, inChildName);
		}

		/// <summary>
		/// The first T, depth first, on the descendants of inGO; with a name, only on objects of that name.
		/// </summary>
		public static T GetChildComponentRecursive<T>(GameObject inGO, string inChildName) where T : Component
		{
			foreach (Transform lChild in inGO.transform)
			{
				T lComponent = GetThisOrChildComponentRecursive<T>(lChild.gameObject, inChildName);
				if (lComponent != null)
					return lComponent;
			}
			return null;
		}

		/// <summary>
		/// The direct child of that name, or null.
		/// </summary>
		public static GameObject GetGameObjectChild(GameObject inParent, string inName)
		{
			Transform lChild = inParent.transform.Find(inName);
			return lChild != null ? lChild.gameObject : null;
		}

		/// <summary>
		/// The first descendant of that name, depth first, or null.
		/// </summary>
		public static GameObject GetGameObjectChildRecursive(GameObject inParent, string inName)
		{
			foreach (Transform lChild in inParent.transform)
			{
				if (lChild.name == inName)
					return lChild.gameObject;
				GameObject lFound = GetGameObjectChildRecursive(lChild.gameObject, inName);
				if (lFound != null)
					return lFound;
			}
			return null;
		}
	}
}
