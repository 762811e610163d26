/*
 * Asset-based decor definition: its ID is the asset name in lower case, its type is always Skin,
 * and it exposes a preview sprite and a cost.
 */
using UnityEngine;

public class pcDecor_BaseDefinitionScriptableObject : ScriptableObject, IDecorDefinition {
    public Sprite _PreviewSprite;

    public int _Cost = 25;

    public string DecorID { get { return this.name.ToLower(); } }

    public string GetDecorID() {
        return DecorID;
    }

    public Sprite GetPreviewSprite() {
        return _PreviewSprite;
    }

    public EDecorType GetDecorType() {
        return EDecorType.Skin;
    }

    public int GetCost() {
        return _Cost;
    }
}
