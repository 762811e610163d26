/*
 * Holds two terrain shader references behind a lazily found singleton: Instance searches the scene
 * whenever sInstance is null, and OnDestroy clears the cache only if it points at this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class pcOptimize_GlobalSettings : MonoBehaviour
{
	#region Instance
	protected static pcOptimize_GlobalSettings				sInstance;
	public static pcOptimize_GlobalSettings					Instance
	{
		get
		{
			if(sInstance == null)
			{
				sInstance			= FindObjectOfType<pcOptimize_GlobalSettings>();
			}
			return sInstance;
		}
	}
	#endregion //Instance

	public Shader											_Terrain_SimpleShader_3splat;
	public Shader											_Terrain_SimpleShader_4splat;

	private void OnDestroy()
	{
		if (sInstance == this)
			sInstance = null;
	}
}
