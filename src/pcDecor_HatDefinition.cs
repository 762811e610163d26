/*
 * Hat decor on a scene object. Its ID is the GameObject's name in lower case, so renaming the
 * object changes the ID.
 */
using UnityEngine;

public class pcDecor_HatDefinition : MonoBehaviour, IDecorDefinition {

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
    return EDecorType.Hat;
  }
  
  public int GetCost() {
    return _Cost;
  }
}
