/*
 * Swaps the shader on the materials of the mesh and skinned mesh renderers under each root object.
 * It then applies the configured float, vector and texture overrides to each changed material. It
 * runs from Start and can also be run from the component's context menu. A material can be skipped
 * when its shader name contains "speedtree" or when its transparent surface keyword is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class KE_ReplaceAllMeshRendererShaders : MonoBehaviour 
{
	public Shader _Shader;
	public bool _ReplaceMeshRenderers = true;
	public bool _ReplacedSkinnedMeshRenderers = true;
	public GameObject[] _ObjectsRoots;
	[System.Serializable]
	public class CStrFltKVP
	{
		public string Key;
		public float Value;
	}
	[System.Serializable]
	public class CStrVec2KVP
	{
		public string Key;
		public Vector2 Value;
	}
	[System.Serializable]
	public class CStrTexKVP
	{
		public string Key;
		public Texture Value;
	}

	public List<CStrFltKVP> _SetFloats = new List<CStrFltKVP>();
	public List<CStrVec2KVP> _SetVec2 = new List<CStrVec2KVP>();
	public List<CStrTexKVP> _SetTex = new List<CStrTexKVP>();

	[Header("Ignores")]
	public bool _IgnoreSpeedTree = false;
	public bool _IgnoreTransparent = false;

	[Header("Normal Map set?")]
	public bool _ReplaceNormalMap = false;
	public string _NormalMapName = "_BumpMap";
	public Texture2D _NormalMap;


	void Start () 
	{
	    DoTheStuff();
	}
	[ContextMenu("Do The Stuff")]
	public void DoTheStuff()
	{
		for(int i=0;i<_ObjectsRoots.Length;i++)
		{
			if(this._ReplaceMeshRenderers)
			{
				// GetComponentsInChildren includes the root itself and, by default, skips inactive
				// children.
				var mrs = _ObjectsRoots[i].GetComponentsInChildren<MeshRenderer>();
				for(int m=0;m<mrs.Length;m++)
				{
					SetupMeshRenderer(mrs[m]);
				}
			}
			if(_ReplacedSkinnedMeshRenderers)
			{
                SkinnedMeshRenderer[] smrs;
                smrs = _ObjectsRoots[i].GetComponentsInChildren<SkinnedMeshRenderer>();
                
                for(int m=0;m<smrs.Length;m++)
				{
					SetupMeshRenderer(smrs[m]);
				}
			}
		}
	}

	void SetupMeshRenderer(Renderer inRenderer)
	{
		if(inRenderer==null)
		{
			Debug.LogError("KE_ReplaceAllMeshRendererShaders trying to set MeshRender but both MeshRenderer and SkinnedMeshRenderer are NULL");
			return;
		}
		// Reading materials gives this renderer its own material instances, so edits here affect
		// only this renderer. The edited array is assigned back at the end.
		Material[] mats = inRenderer.materials;
		if(mats.Length==0)
			return;
		for(int i=0;i<mats.Length;i++)
		{
			Material rm = mats[i];
			if(rm == null)
				continue;
			// ToLower makes the name match case-insensitive.
			if(_IgnoreSpeedTree && rm.shader.name.ToLower().Contains("speedtree"))
				continue;
			if(_IgnoreTransparent && rm.IsKeywordEnabled("_SURFACE_TYPE_TRANSPARENT"))
				continue;
			rm.shader = _Shader;
			// The normal map is set before the override lists, so a _SetTex entry with the same
			// name overwrites it.
			if(_ReplaceNormalMap)
				rm.SetTexture(_NormalMapName, _NormalMap);
			foreach(var m in _SetFloats)
			{
				rm.SetFloat(m.Key,m.Value);
			}
			foreach(var m in _SetVec2)
			{
				// The Vector2 converts to a Vector4 with zero z and w.
				rm.SetVector(m.Key,m.Value);
			}
			foreach(var m in _SetTex)
			{
				rm.SetTexture(m.Key,m.Value);
			}
		}
		inRenderer.materials = mats;
	}
}
