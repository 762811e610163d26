/*
 * Keeps a depth-of-field focus on whatever this object faces. Each frame it raycasts along its
 * forward axis and moves the focus distance of a URP DepthOfField override toward the hit distance
 * at a capped speed. Awake takes the override from the first Volume on this object or its
 * children. With no Volume, profile or override, updates do nothing.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class CCameraSetDOFToLookPoint : MonoBehaviour
{
    public LayerMask _LayerMask;
    public float _DistanceChangeSpeed = 10f;

    private float _TargetDistance = 10f;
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
        if (_myDOF)
        {
            if (Physics.Raycast(new Ray(transform.position, transform.forward), out RaycastHit hit, 10000f, _LayerMask, QueryTriggerInteraction.Ignore))
            {
                // On a miss the previous target is kept, so focus holds at the last hit distance,
                // which starts at 10.
                _TargetDistance = (hit.point - transform.position).magnitude;
            }

            
            if (_myDOF.focusDistance.value != _TargetDistance)
            {
                // move it towards
                var maxChange = _DistanceChangeSpeed * Time.deltaTime;
                var diff = _TargetDistance - _myDOF.focusDistance.value;

                // Snaps once the gap is within one frame's step: speed 10 at deltaTime 0.02 gives
                // maxChange 0.2, so a diff of 0.15 snaps while a diff of 3 moves by 0.2.
                if (Mathf.Abs(diff) < maxChange)
                {
                    _myDOF.focusDistance.value = _TargetDistance;
                }
                else
                {
                    _myDOF.focusDistance.value += maxChange * Mathf.Sign(diff);
                }
            }
        }
        
    }
}
