/*
 * Keeps a depth-of-field effect focused on a chosen target. Awake finds a post-processing Volume
 * among this object's children and takes its DepthOfField override, then Awake and every Update
 * set the focus distance to the straight-line distance from this transform to the target.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Rendering;

public class pcCameraController_Base : MonoBehaviour, PC.ICameraController
{
  Volume _myPostProcVolume;
  DepthOfField _myDOF;

  [Header("DOF")]
  public bool _SetDOFToTarget = true;
  public Transform _DOFTarget;

  public bool _UpdateFocalLenghWithZoom = true;
  public float _FocalLengthMinValue = 50f;
  public float _FocalLengthMaxValue = 140f;


  public void ToggleFreezeCameraMover(bool inIsFrozen)
  {
  }

  public void ToggleEnabled(bool inIsIt)
  {
    enabled = inIsIt;
  }

  public DepthOfField DOF { get { return _myDOF; } }

  public DepthOfField GetDOF()
  {
    return DOF;
  }

  public Transform GetTransform()
  {
    return transform;
  }

  protected virtual void Awake()
  {
    _myPostProcVolume = gameObject.GetComponentInChildren<Volume>();

    if ( _myPostProcVolume )
    {
      VolumeProfile profile = _myPostProcVolume.profile;
      if (profile)
      {
        profile.TryGet(out _myDOF);
      }
    }

    UpdateCameraDOF();
  }

  void Update()
  {
    UpdateCameraDOF();
  }

  public void UpdateCameraDOF()
  {
    // Skipped when the toggle is off or when no Volume, DepthOfField override or target was found,
    // so a camera without post-processing still runs.
    if (_SetDOFToTarget && _myDOF && _DOFTarget)
    {
      float dist = (_DOFTarget.transform.position - transform.position).magnitude;
      _myDOF.focusDistance.value = dist;
    }
  }

}
