/*
 * Asset holding a set of collision clips with a base volume and pitch, plus the impact-speed range
 * the collision manager scales loudness over.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "pcCollisionFX_", menuName = "PC/CollisionFX Definition", order = 1)]
public class pcCollisionFXDefinitionScriptableObject : ScriptableObject
{
  public AudioClip[] _AudioClips;
  public float _Volume = 1;
  public float _Pitch = 1;

  [Header("Velocity range to scale volume over")]
  public float _MinVelocity = 4f;
  public float _MaxVelocity = 50f;

  public AudioClip GetRandomClip()
  {
    // An empty clip list yields null, which the sound manager's play calls ignore.
    if ( _AudioClips.Length == 0 )
      return null;

    return _AudioClips[ Random.Range( 0, _AudioClips.Length ) ];
  }
}
