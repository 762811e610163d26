/*
 * Plays a sound when colliders enter or leave this object's trigger, using a required definition
 * asset. The player gets an unpositioned 2D sound and other objects get a 3D sound at their
 * position. Each group, and each of enter and exit, can be switched off. Events in the first 200
 * frames after enabling are ignored.
 */
using UnityEngine;

public class pcCollisionFXTrigger : MonoBehaviour
{
  public pcCollisionFXDefinitionScriptableObject _Definition;

  [Header("What object triggers this")]
  public bool _TriggerByPlayer = true;
  public bool _TriggerByOtherObjects = true;

  [Header("When to Play")]
  public bool _PlayOnEnter = true;
  public bool _PlayOnExit = true;

  [Header("Debug")]
  public bool _DebugLog = false;

  float _AwakeFrameCount = 0;

  void OnEnable()
  {
    _AwakeFrameCount = Time.frameCount;
  }

  void Start()
  {
    if ( _Definition == null )
    {
      Debug.LogError("pcCollisionFXTrigger has NULL definition in " + K.Unity.GetHierarchicalName( gameObject ) );
      enabled = false;
      return;
    }
  }


  public void OnTriggerEnter( Collider inCol )
  {
    if ( _PlayOnEnter )
      DoTriggEnterOrExit(inCol);
  }

  public void OnTriggerExit( Collider inCol )
  {
    if (_PlayOnExit )
      DoTriggEnterOrExit(inCol);
  }

  void DoTriggEnterOrExit( Collider inCol )
  {
    // prevent playing stacked fx's on load ( ie. when adding guns for new levels )
    if ((Time.frameCount - _AwakeFrameCount) < 200)
      return;

    // Trigger colliders reaching this one are ignored, so only solid objects make a sound.
    if ( inCol.isTrigger )
      return;

    if (inCol.gameObject.CompareTag("Player"))
    {
      if (!_TriggerByPlayer)
        return;

      AudioClip clip = _Definition.GetRandomClip();
      float pitch = _Definition._Pitch;
      float volume = _Definition._Volume;

      pcSoundManager.PlaySFX( clip, volume, pitch );
    }
    else
    {
      if (!_TriggerByOtherObjects)
        return;

      AudioClip clip = _Definition.GetRandomClip();
      float pitch = _Definition._Pitch;
      float volume = _Definition._Volume;
      // A collider on a child of a rigidbody is placed at the rigidbody's position rather than its
      // own.
      Vector3 pos = inCol.attachedRigidbody ? inCol.attachedRigidbody.transform.position : inCol.transform.position;

      pcSoundManager.PlaySfx3D( clip, pos, volume, pitch );
    }
  }





  [ContextMenu("Copy Colliders From Parent" )]
  void CopyCollidersFromParent()
  {
    // Editor helper: each enabled sphere or box collider on the parent is copied here as a trigger
    // 10% larger with the same center, so a radius of 0.5 becomes 0.55. Other collider types are
    // skipped, and running the helper twice adds a second set.
    Collider[] parentCollider = transform.parent.GetComponents<Collider>();

    foreach( Collider c in parentCollider )
    {
      if ( c.enabled )
      {
        if ( c is SphereCollider scol )
        {
          SphereCollider addScol = gameObject.AddComponent<SphereCollider>();
          addScol.isTrigger = true;
          addScol.radius = (c as SphereCollider).radius * 1.1f;
          addScol.center = (c as SphereCollider).center;
        }
        else if ( c is BoxCollider bcol )
        {
          BoxCollider addBcol = gameObject.AddComponent<BoxCollider>();
          addBcol.isTrigger = true;
          addBcol.size = (c as BoxCollider).size * 1.1f;
          addBcol.center = (c as BoxCollider).center;
        }
      }
    }
  }


}
