/*
 * Each frame, sets a URP DepthOfField override's focus distance to the straight-line distance from
 * this object to _DOFTarget, with no smoothing. The override comes from the first Volume on this
 * object or its children, found in Awake.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class CCameraSetDOFToTarget : MonoBehaviour
{
    public Transform _DOFTarget;

    private Volume _myPostProcVolume;
    private DepthOfField _myDOF;

    public DepthOfField DOF
    {
        get { return _myDOF; }
    }

    private void Awake()
    {
        _myPostProcVolume = gameObject.GetComponentInChildren<Volume>();
        if (_myPostProcVolume)
        {
            var profile = _myPostProcVolume.profile;
            if (profile)
            {
                profile.TryGet<DepthOfField>(out _myDOF);
            }
        }

        UpdateCameraDOF();
    }

    private void Update()
    {
        UpdateCameraDOF();
    }

    public void UpdateCameraDOF()
    {
        // A missing override or target leaves the focus distance unchanged.
        if (_myDOF && _DOFTarget)
        {
            var dist = (_DOFTarget.transform.position - transform.position).magnitude;
            _myDOF.focusDistance.value = dist;

        }
    }
}
