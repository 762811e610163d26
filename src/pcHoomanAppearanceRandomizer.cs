/*
 * Picks a random enabled set and one of its subsets, on Awake or from the context menu. It then
 * applies that set's mesh and random body and head materials to the first SkinnedMeshRenderer
 * under the object. The body material goes in material slot 1 and the head material in slot 0.
 */
using K;
using System;
using System.Collections.Generic;
using UnityEngine;

public class pcHoomanAppearanceRandomizer : MonoBehaviour
{
	[Serializable]
	public class CSet
	{
		public string _Name;

		public Mesh _Mesh;

		public bool _Enabled = true;

		public List<CSubSet> _SubSets = new List<CSubSet>();
	}

	[Serializable]
	public class CSubSet
	{
		public string _Name;

		public Material[] _BodyMaterials;
		public Material[] _HeadMaterials;
	}

	public bool _RandomizeOnAwake = true;

	public List<CSet> _Sets = new List<CSet>();

	/// <summary>
	/// The object to randomize. It defaults to this component's own object on the first Randomize
	/// call.
	/// </summary>
	protected GameObject _GameObject;

	void Awake()
	{
		if (_RandomizeOnAwake)
		{
			Randomize();
		}
	}

	[ContextMenu("Randomize in Editor")]
	public void Randomize()
	{
		if ( _Sets.Count == 0 )
		{
			return;
		}

		if ( _GameObject == null )
		{
			_GameObject = gameObject;
		}

		SkinnedMeshRenderer hoomanRenderer = _GameObject.GetComponentInChildren<SkinnedMeshRenderer>();

		if ( hoomanRenderer == null )
		{
			Debug.LogError("pcHoomanPolydactylAppearanceRandomizer: no SkinnedMeshRendered, skipping");
			return;
		}

		// select set
		List<CSet> sets = new List<CSet>();
		// Only sets marked _Enabled take part in the draw, so turning one off removes it from
		// selection without deleting it.
		foreach( CSet set in _Sets )
		{
			if ( set._Enabled )
			{
				sets.Add(set);
			}
		}

		if ( sets.Count == 0 )
		{
			Debug.LogError("pcHoomanPolydactylAppearanceRandomizer: no sets are enabled, skipping");
			return;
		}

		CSet selectedSet = Utils.ArrayRandomElement(sets);

		CSubSet selectedSubset = Utils.ArrayRandomElement(selectedSet._SubSets);

		// apply mesh
		if ( selectedSet._Mesh != null && hoomanRenderer )
		{
			hoomanRenderer.sharedMesh = selectedSet._Mesh;
		}

		// apply skin .. now set materials
		Material[] mats = hoomanRenderer.sharedMaterials;

		if ( selectedSubset._BodyMaterials.Length >= 1 )
		{
			Material newMat = Utils.ArrayRandomElement(selectedSubset._BodyMaterials);

			if ( newMat && hoomanRenderer )
			{
				mats[1] = newMat;
			}
		}

		if ( selectedSubset._HeadMaterials.Length >= 1 )
		{
			Material newMat = Utils.ArrayRandomElement(selectedSubset._HeadMaterials);

			if ( newMat && hoomanRenderer )
			{
				mats[0] = newMat;
			}
		}

		hoomanRenderer.sharedMaterials = mats;
	}
}
