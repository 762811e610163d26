using UnityEngine;

// Definition for an Unlockable Skin
[CreateAssetMenu(fileName = "pcDecor_Skin_", menuName = "PC/Decor/Skin Definition", order = 1)]
public class pcDecor_SkinDefinitionScriptableObject : pcDecor_BaseDefinitionScriptableObject {
  
  public Material       _Material;                // primary 

  /// <summary>
  /// If left empty, the hair keeps the base materials that ResetDefaultSkin put back.
  /// </summary>
  public Material       _HairMaterial;            // optional hair texture to be added. Defaults to brown visual

  public Material       _SkinMaterial;            // optional upper arm texture to be added. Defaults to beige
  /// <summary>
  /// When true, the head uses _SkinMaterial instead of _Material, but only if _SkinMaterial is set.
  /// </summary>
  public bool           _UseSkinMaterialForHead;  // set to TRUE if we're using skin texture on golems

}
