using UnityEngine;

/// <summary>
/// Pins the arm to where it started relative to this object, undoing animation movement.
/// </summary>
public class pcPlayer_FreezeArmPosition : MonoBehaviour
{
    public Transform _ArmTransform;

    private Vector3 _Offset;
    // Start is called before the first frame update
    void Start()
    {
        _Offset = transform.worldToLocalMatrix.MultiplyPoint(_ArmTransform.position);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Runs in LateUpdate so it overrides whatever animation set this frame.
        _ArmTransform.position = transform.localToWorldMatrix.MultiplyPoint(_Offset);
    }
}
