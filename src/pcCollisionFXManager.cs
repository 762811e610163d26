/*
 * Plays impact sounds for collisions reported by pcCollisionFXObject components, at most one per
 * frame and none in the first 30 frames. A single manager is kept in a static field and found
 * lazily through Instance. PlayCollisionFX picks the object's own definition or the default one,
 * turns impact speed into volume, and hands the clip and contact point to
 * pcSoundManager.PlaySfx3D.
 */
using UnityEngine;

public class pcCollisionFXManager : MonoBehaviour
{
  protected static pcCollisionFXManager sInstance;

  public bool _Enabled = true;
  public float _Volume = 1;

  protected int _LastFrame = 0;

  public pcCollisionFXDefinitionScriptableObject _DefaultCollsionFX;
  public bool _NoPlayerFX;


  [Header("Debug")]
  public bool _DebugLog = false;

  protected void Awake()
  {
    // A second manager destroys its whole GameObject so the static field keeps pointing at the
    // first one.
    if ( sInstance != null && sInstance != this )
    {
      Debug.Log("Duplicate pcCollsionFXManager " + gameObject.name + ", destroying");
      Destroy( gameObject );
      return;
    }

    sInstance = this;
  }

  private void OnDestroy()
  {
    if (sInstance == this)
      sInstance = null;
  }

  public void PlayCollisionFX( pcCollisionFXObject inObject, Collision inCol )
  {
    if ( !_Enabled )
      return;

    // prevent stacking
    if ( _LastFrame == Time.frameCount || Time.frameCount < 30 )
      return;

    if ( _NoPlayerFX && inCol.collider.gameObject.CompareTag("Player") )
      return;
    
    float velocity = inCol.relativeVelocity.magnitude;

    pcCollisionFXDefinitionScriptableObject definitionToUse = inObject._Definition ? inObject._Definition : _DefaultCollsionFX;

    if ( definitionToUse )
    {
      // The minimum check uses the raw relative speed, but loudness uses its square root. A speed
      // of 16 passes the default minimum of 4, becomes 4, and 4 / 50 gives 0.08 before the manager
      // and definition volumes multiply in.
      if (velocity <= definitionToUse._MinVelocity)
        return;

      AudioClip clip = definitionToUse.GetRandomClip();
      velocity = Mathf.Sqrt( velocity );
      Vector3 pos = inCol.contacts.Length > 0 ? inCol.contacts[0].point : inObject.transform.position;
      float volume = Mathf.Clamp01(velocity / definitionToUse._MaxVelocity) * _Volume * definitionToUse._Volume;
      float pitch = definitionToUse._Pitch;

      if ( _DebugLog || inObject._DebugLog )
        Debug.Log("Play Collision for [" + inObject.gameObject.name + " vs " + inCol.collider.gameObject.name + "] => " + definitionToUse.name + " with clip [" + clip.name + "] with velocity [" + velocity + "] and volume " + volume + " at " + pos );

      // Recorded only when a sound is sent, so a collision rejected for low speed does not block
      // another collision later in the same frame.
      _LastFrame = Time.frameCount;
      pcSoundManager.PlaySfx3D(clip, pos, volume, pitch);
    }
  }




  public static pcCollisionFXManager Instance
  {
    get
    {
      if (sInstance == null)
        sInstance = FindObjectOfType<pcCollisionFXManager>();

      return sInstance;
    }
  }

  public static void AddCollisionFXToRigidBodies()
  {
    Rigidbody[] allRbs = FindObjectsOfType<Rigidbody>();
    for ( int i=0; i<allRbs.Length; ++i )
    {
      if (!allRbs[i].gameObject.CompareTag("Player"))
        K.Unity.GetOrAddComponent<pcCollisionFXObject>(allRbs[i].gameObject);
    }
  }

  [System.Serializable]
  public enum EObjectType
  {
    Default = 0,
    Wood,
    Stone,
    Metal,
    Glass,
    MetalHeavy
  }


}
