/*
 * Shows the player's saved hat and skin, read from pcPersistentData, on this character. Awake
 * collects the hats from a child pcDecor_DecorList, moves them to the attachment bone and hides
 * them. It also caches each renderer's original materials and registers for
 * ICurrentPlayerDecorChanged, and Start then applies both decors. A refresh shows only the hat
 * whose object name matches the saved hat. For skins it restores the cached materials before
 * layering on the matching skin. EquipDecorTemporarily shows a given decor the same way without
 * writing saved data.
 */
using System.Collections.Generic;
using UnityEngine;

// Component that handles setting the player's current decors or hats
public class pcPlayer_DecorConfigurator : MonoBehaviour, ICurrentPlayerDecorChanged {

  [Header("Hats")]
  public Transform _HatDefaultAttachment;       // default bone to attach hats to

  // Reference the renderers to enable/disable stuff
  [Header("Skins")]
  public Renderer _ArmsRenderer;
  private Material[] _ArmsBaseMaterials;

  public Renderer _BodyRenderer;
  private Material[] _BodyBaseMaterials;
  
  public Renderer _HandsRenderer;
  private Material[] _HandsBaseMaterials;

  public Transform _HairRenderersRoot;
  /// <summary>
  /// Covers all renderers under the hair root, but only the first one's materials are cached, and
  /// those are restored onto every hair renderer.
  /// </summary>
  private Renderer[] _HairRenderers;
  private Material[] _HairBaseMaterials;

  public Renderer _HeadRenderer;
  private Material[] _HeadBaseMaterials;

  private List<pcDecor_HatDefinition> _Hats = new List<pcDecor_HatDefinition>();
	private pcDecor_DecorList									_DecorList;
	/// <summary>
	/// Set at the end of Awake. RefreshDecor returns early until then, so an early event or a
	/// context-menu call does nothing.
	/// </summary>
	private bool 															_HasAwoken;
	
	private void Awake() {
    // Grab all the possible hats
    _DecorList = gameObject.GetComponentInChildren<pcDecor_DecorList>();
    // The hats are copied into _Hats because the reparenting below can move them away from
    // _HatRoot, where a later RefreshHatList would no longer find them.
    _DecorList.RefreshHatList();

    for (int i = 0; i < _DecorList._Hats.Count; i++) {
      pcDecor_HatDefinition hat = _DecorList._Hats[i];
      _Hats.Add(hat);
      if (_HatDefaultAttachment)
        hat.transform.SetParent(_HatDefaultAttachment);
      // Every hat starts hidden; Start's RefreshDecor shows the saved one.
      hat.gameObject.SetActive(false);
    }

    _HairRenderers = _HairRenderersRoot.GetComponentsInChildren<Renderer>();
    _ArmsBaseMaterials = _ArmsRenderer.materials;
    _BodyBaseMaterials = _BodyRenderer.materials;
    _HandsBaseMaterials = _HandsRenderer.materials;
    _HairBaseMaterials = _HairRenderers[0].materials;
    _HeadBaseMaterials = _HeadRenderer.materials;

    // SUBSCRIBE!!
    pcEventSystem.Register<ICurrentPlayerDecorChanged>(this);
    _HasAwoken = true;
	}
	
  private void Start() {
    // Apply all decors:
    RefreshDecor(true, true);
  }

  private void OnDestroy() {
    // UNSUBSCRIBE!
    pcEventSystem.Unregister<ICurrentPlayerDecorChanged>(this);
  }

  public void OnPlayerDecorChanged(bool inHatChanged, bool inSkinChanged) {
    RefreshDecor(inHatChanged, inSkinChanged);
  }



  /// <summary>
  /// Preview only: persistent data is untouched, so the next RefreshDecor brings back the saved
  /// look. If the skin ID matches nothing, the default materials remain.
  /// </summary>
  public void EquipDecorTemporarily(IDecorDefinition inDecor)
  {
    var decorType = inDecor.GetDecorType();
	  
    //   Go though and refresh Hat visuals:
    if (decorType == EDecorType.Hat) {
      for (int i = 0; i < _Hats.Count; i++) {
        bool activateHat = inDecor != null && inDecor.GetDecorID() == _Hats[i].DecorID;
        _Hats[i].gameObject.SetActive(activateHat);
      }
    }
		
    // Go through and refresh skin/ color visuals:
    if (inDecor.GetDecorType() == EDecorType.Skin) {
      ResetDefaultSkin();
      for (int i = 0; i < _DecorList._Skins.Count; i++) {
        if (inDecor != null && inDecor.GetDecorID() == _DecorList._Skins[i].DecorID) {
          pcDecor_SkinDefinitionScriptableObject skin = _DecorList._Skins[i];
          SetSkin(skin);
          break;
        }
      }
    }
  }
  
  // Activates and deactivates all the decors that are currently unlocked
  [ContextMenu("Refresh Decors")]
  public void RefreshDecor(bool inRefreshHat=true, bool inRefreshSkin=true) {
    if (!_HasAwoken)
      return;

    // Go though and refresh Hat visuals:
    if (inRefreshHat) {
      // Matches against the lowercased object name, the same value as DecorID. An empty saved hat
      // matches no hat object that has a name, so all hats are hidden.
      string inHatID = pcPersistentData.Instance._PlayerAvatar._CurrentHat.ToLower();
      for (int i = 0; i < _Hats.Count; i++) {
        bool activateHat = inHatID == (_Hats[i].gameObject.name.ToLower());
        _Hats[i].gameObject.SetActive(activateHat);
      }
    }


    // Go through and refresh skin/ color visuals:
    if (inRefreshSkin) {
      // Resetting first keeps materials from a previous skin from lingering in slots the new skin
      // leaves unset. If no skin matches, the default look stays.
      ResetDefaultSkin();
      string inSkinID = pcPersistentData.Instance._PlayerAvatar._CurrentSkin.ToLower();
      for (int i = 0; i < _DecorList._Skins.Count; i++) {
        if(_DecorList._Skins[i].DecorID == inSkinID)
        {
          pcDecor_SkinDefinitionScriptableObject skin = _DecorList._Skins[i];
          SetSkin(skin);
          break;
        }
      }
    }
  }

  private void SetHairMaterial(Material inM) {
    for(int i = 0; i < _HairRenderers.Length; i ++)
      _HairRenderers[i].material = inM;
  }

  private void SetHairMaterial(Material[] inM) {
    for (int i = 0; i < _HairRenderers.Length; i++)
      _HairRenderers[i].materials = inM;
  }

  /// <summary>
  /// The steps run in order: _Material goes on the body and head. _SkinMaterial then goes on the
  /// hands and, if _UseSkinMaterialForHead is set, replaces the head material. Hair changes only
  /// when _HairMaterial is set.
  /// </summary>
  private void SetSkin(pcDecor_SkinDefinitionScriptableObject skinDef) {
    if (skinDef._Material) {
      _BodyRenderer.material = skinDef._Material;
      _HeadRenderer.material = skinDef._Material;

      if (skinDef._SkinMaterial) {
        // The arms take two slots. Slot 0 holds the skin material, or the original arm slot 0 when
        // there is none, and slot 1 holds the main material.
        _ArmsRenderer.materials = new Material[2] { skinDef._SkinMaterial, skinDef._Material };
      } else
        _ArmsRenderer.materials = new Material[2] { _ArmsBaseMaterials[0], skinDef._Material };
}

    if (skinDef._SkinMaterial) {
      _HandsRenderer.material = skinDef._SkinMaterial;
      if (skinDef._UseSkinMaterialForHead)
        _HeadRenderer.material = skinDef._SkinMaterial;
    }

    if (skinDef._HairMaterial) {
      SetHairMaterial(skinDef._HairMaterial);
    }
  }

  private void ResetDefaultSkin() {
    _ArmsRenderer.materials = _ArmsBaseMaterials;
    _BodyRenderer.materials = _BodyBaseMaterials;
    _HandsRenderer.materials = _HandsBaseMaterials;
    _HeadRenderer.materials = _HeadBaseMaterials;

    SetHairMaterial(_HairBaseMaterials);
  }
}
