/*
 * Forwards each non-trigger collision on this object to the collision manager, if one exists, so
 * it can play an impact sound.
 */
using UnityEngine;

public class pcCollisionFXObject: MonoBehaviour
{
  public pcCollisionFXDefinitionScriptableObject _Definition;

  public bool _DebugLog;

  public void OnCollisionEnter(Collision inCol)
  {
    if ( inCol.collider.isTrigger )
      return;

    if (pcCollisionFXManager.Instance)
    {
      pcCollisionFXManager.Instance.PlayCollisionFX( this, inCol );
    }
  }


}
