/*
 * An editor tool, run from the component's context menu, that removes components from every active
 * descendant of its GameObject but leaves the GameObject itself alone. DoIt picks one of two
 * passes by _Method. The specific pass deletes colliders, rigidbodies or pcLevelMonoBehavior
 * scripts as flagged. The keep-list pass deletes everything the enabled _Keep flags don't match.
 * With _TestRun on, both passes only log what they would remove.
 */
using System.Collections.Generic;
using UnityEngine;
using K;
using PC;

public class CEditorStripComponentsFromChildren : MonoBehaviour
{
	[System.Serializable]
	public enum EMethod
	{
		RemoveSpecific,
		RemoveAllExcept
	};
	public bool								_TestRun = true;
	public EMethod							_Method = EMethod.RemoveAllExcept;

	[Header("Remove All Except")]
	public bool								_KeepMeshRenderer = true;
	public bool								_KeepMeshFilter = true;
	public bool								_KeepProBuilderMeshScript = true;
	public bool								_KeepLight = true;
	public bool								_KeepPrticleSystem = true;
	public bool								_KeepCollider = false;
	public bool								_KeepRigidBody = false;

	[Header("Remove Specific")]
	public bool								_Colliders = false;
	public bool								_Rigidbodies = false;
	public bool								_pcLevelMonoBehaviors = false;
	public bool								_pcWettableEtc = false;

	[ContextMenu("Do It!")]
	public void DoIt()
	{
		if ( _Method == EMethod.RemoveSpecific )
		{
			DoIt_RemoveSpecific();
		}
		else if ( _Method == EMethod.RemoveAllExcept )
		{
			DoIt_AllExcept();
		}
	}

	private void DoIt_RemoveSpecific()
	{
		Debug.Log("Removing Specific Comps From " + K.Unity.GetHierarchicalName(gameObject) + " | TEST RUN : " + _TestRun.ToString());

		// The parameterless call skips inactive children, and the array includes this GameObject's
		// own Transform, hence the check below.
		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		foreach( Transform child in children )
		{
			if ( child == this.transform ) continue;

			Debug.Log("Checking: " + K.Unity.GetHierarchicalName(child.gameObject));

			if ( _Colliders  )
			{
				Collider[]		cols = child.GetComponents<Collider>();
				for ( int i = 0; i < cols.Length; ++i )
				{
					Debug.Log("> Removing Collider: " + cols[i].name);
					if ( !_TestRun )
						DestroyImmediate(cols[i]);
				}
			}

			if ( _Rigidbodies)
			{
				Rigidbody[]		rbs = child.GetComponents<Rigidbody>();
				for ( int i = 0; i < rbs.Length; ++i )
				{
					Debug.Log("> Removing Rigidbodies: " + rbs[i].name);
					if ( !_TestRun )
						DestroyImmediate(rbs[i]);
				}
			}

			if ( _pcLevelMonoBehaviors)
			{
				StripComponents<pcLevelMonoBehavior>(child);
			}

		}
	}

	/// <summary>
	/// Shared helper for the specific pass: logs and, outside a test run, destroys each component
	/// of type T on this one transform only, not on its children.
	/// </summary>
	protected void StripComponents<T>(Transform inT) where T : MonoBehaviour
	{
		T[]		cols = inT.GetComponents<T>();
		for ( int i = 0; i < cols.Length; ++i )
		{
			Debug.Log("> Removing " + typeof(T).ToString() + ": " + cols[i].name);
			if ( !_TestRun )
				DestroyImmediate(cols[i]);
		}
	}


	private void DoIt_AllExcept()
	{
		List<string>		AllComponentTypesRemoved = new List<string>();
		int					CompsRemovedCount = 0;
		int					TotalCheckedGOs = 0;

		Debug.Log("Removing ALL Comps Except Certain ones From " + K.Unity.GetHierarchicalName(gameObject) + " | TEST RUN : " + _TestRun.ToString());

		Transform[] children = gameObject.GetComponentsInChildren<Transform>();

		foreach( Transform child in children )
		{
			if ( child == this.transform ) continue;
			TotalCheckedGOs++;

			// Null entries in this array are skipped below and are not counted.
			Component[] allcomps = child.GetComponents<Component>();
			string logstring = "Checking [" + allcomps.Length.ToString() + "]: " + K.Unity.GetHierarchicalName(child.gameObject);

			for ( int i = 0; i < allcomps.Length; ++i )
			{
				Component c = allcomps[i];
				if ( c == null ) continue;

				bool keepit = false;

				// Transform is always kept; any other type is removed unless an enabled keep flag
				// matches it. Skinned mesh renderers use the same flag as mesh renderers.
				if ( c is Transform ) keepit = true;
				if ( _KeepMeshRenderer && c is MeshRenderer ) keepit = true;
				if ( _KeepMeshRenderer && c is SkinnedMeshRenderer ) keepit = true;
				if ( _KeepMeshFilter && c is MeshFilter ) keepit = true;
				// This flag adds nothing to the keep list; while it is on, an error is logged once
				// per component examined.
				if ( _KeepProBuilderMeshScript )
				{
					Debug.LogError("KeepProBuilderMeshScript is checked but HAS_PROBUILDER flag is off!");
				}
				if ( _KeepLight && c is Light ) keepit = true;
				if ( _KeepPrticleSystem && c is ParticleSystem ) keepit = true;
				if ( _KeepCollider && c is Collider ) keepit = true;
				if ( _KeepRigidBody && c is Rigidbody ) keepit = true;

				// The full type name is used both in the per-object log and as the key for the
				// list of distinct removed types.
				string typestr = (c.GetType()).ToString();
				if ( keepit )
				{
					logstring += "\n > KEEPING: " + typestr;
				}
				else
				{
					logstring += "\n > XXX REMOVING: " + typestr;
					// DestroyImmediate removes the component at once, which also works in edit
					// mode. In a test run the count and type list still grow, so the summary
					// reports what would be removed.
					if ( !_TestRun )
						DestroyImmediate(c);
					if ( !AllComponentTypesRemoved.Contains(typestr))
						AllComponentTypesRemoved.Add(typestr);
					CompsRemovedCount++;
				}


			}
			Debug.Log(logstring);
		}

		// Example: three children with two removable components each give "Checked 3 GOs, removed
		// 6 Components", followed by each distinct type once.
		string logstring2 = "############# ALL DONE! Checked " + TotalCheckedGOs.ToString() + " GOs, removed " + CompsRemovedCount.ToString() + " Components of Types:";
		for ( int i = 0; i < AllComponentTypesRemoved.Count; ++i )
		{
			logstring2 += "\n> " + AllComponentTypesRemoved[i];
		}
		Debug.Log(logstring2);


	}
};
