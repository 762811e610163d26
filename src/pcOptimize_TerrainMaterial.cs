/*
 * Swaps a terrain's material between its original and a simplified one according to the config
 * flag "opt.terrainmaterial". It applies the flag in Start and again whenever
 * IConfigSettingChanged reports that key. The first time the flag is on while the component is
 * active, it saves the terrain's original materialTemplate. If no material is assigned, it also
 * builds one from a shared shader, copying the texture and tiling of up to four terrain layers.
 * After that, turning the flag off restores the saved material.
 */
using UnityEngine;

public class pcOptimize_TerrainMaterial : MonoBehaviour, IConfigSettingChanged
{
    public const string cConfigKey = "opt.terrainmaterial";
    public const bool cConfigDefault = false;

    /// <summary>
    /// Set once the original material has been captured. Until then a false flag leaves the terrain
    /// untouched.
    /// </summary>
    bool _HasInitialized = false;

    Terrain _myTerrain = null;
	Material _OrgMaterial = null;
	[Header("New material, auto-generated if NULL")]
	public Material _NewMaterial = null;


	////////////////////////////////// FUNCTIONS //////////////////////////////////

	void Start()
	{
        UpdateSettings();
        // Registering after the first UpdateSettings means only later changes arrive through the
        // event.
        pcEventSystem.Register<IConfigSettingChanged>(this);
    }
    void OnDestroy()
    {
        pcEventSystem.Unregister<IConfigSettingChanged>(this);
    }
    public void OnConfigSettingChanged(string inSetting)
    {
        // The incoming key is lowercased before comparing, so "OPT.TerrainMaterial" also matches.
        if (inSetting.ToLower() == cConfigKey)
        {
            UpdateSettings();
        }
    }

    void UpdateSettings()
    {
        bool lSimpleTerrainMaterial = pcConfig.Instance.GetBool(cConfigKey, cConfigDefault);

        // For some reason, running this function before it's even ready will overwrite the object's original material with the last valid in the scene.
        if (!isActiveAndEnabled)
        {
            return;
        }

        if (lSimpleTerrainMaterial)
        {
            if (!_HasInitialized)
            {
                // First time: replace with simplified version
                _HasInitialized = true;
                _myTerrain = GetComponent<Terrain>();
                if (_myTerrain == null)
                {
                    // Without a Terrain component there is nothing to swap, so the component
                    // disables itself.
                    enabled = false;
                    return;
                }

                // Save original one
                _OrgMaterial = _myTerrain.materialTemplate;

                // Set simplified
                if (_NewMaterial == null)
                {
                    // Auto-generate material
                    Debug.Log("Optimization: Creating new simplified material for terrain: " + K.Unity.GetHierarchicalName(gameObject));
                    // Up to three layers select the 3-splat shader, and more than three select the
                    // 4-splat shader.
                    int lLayers = _myTerrain.terrainData.terrainLayers.Length;
                    _NewMaterial = new Material(lLayers <= 3 ? pcOptimize_GlobalSettings.Instance._Terrain_SimpleShader_3splat : pcOptimize_GlobalSettings.Instance._Terrain_SimpleShader_4splat);
                    if (lLayers > 4)
                    {
                        Debug.LogWarning("> More than 4 TerrainLayers, last layers will be truncated");
					}

                    for (int i = 0; i < lLayers; i++)
                    {
                        var lLayer = _myTerrain.terrainData.terrainLayers[i];
                        switch (i)
                        {
                            case 0:
                                _NewMaterial.SetTexture("_Splat_A", lLayer.diffuseTexture);
                                // The shader takes a repeat rate, so a tile size of 15 gives 1/15
                                // ≈ 0.067.
                                _NewMaterial.SetFloat("_Tiling_Splat_A", 1.0f / lLayer.tileSize.x);
                                break;
                            case 1:
                                _NewMaterial.SetTexture("_Splat_B", lLayer.diffuseTexture);
                                _NewMaterial.SetFloat("_Tiling_Splat_B", 1.0f / lLayer.tileSize.x);
                                break;
                            case 2:
                                _NewMaterial.SetTexture("_Splat_C", lLayer.diffuseTexture);
                                _NewMaterial.SetFloat("_Tiling_Splat_C", 1.0f / lLayer.tileSize.x);
                                break;
                            case 3:
                                _NewMaterial.SetTexture("_Splat_D", lLayer.diffuseTexture);
                                _NewMaterial.SetFloat("_Tiling_Splat_D", 1.0f / lLayer.tileSize.x);
                                break;
                            // Layers beyond the fourth have no slot and are skipped.
                            default:
                                break;
                        }
                    }
                }
            }
        }

        // Actually handle the switch
        if (_HasInitialized)
        {
            // Runs on every call once initialized, so toggling the flag switches between the saved
            // original and the simplified material.
            _myTerrain.materialTemplate = lSimpleTerrainMaterial ? _NewMaterial : _OrgMaterial;
        }
    }
}
