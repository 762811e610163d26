/*
 * Squashes a wall's height while the player stands in front of it along +Z, within
 * _MaxFrontDistance, and eases it back otherwise. It uses the same frame-rate independent blend as
 * pcMall_HideWall. If a BoxCollider is present, its local size and centre are rewritten each
 * update so the collider keeps its original world height while the mesh shrinks.
 */
using UnityEngine;

public class pcSpaceStation_HideWall : pcMonoBehaviour
{
    private void Start()
    {
        _Player = FindObjectOfType<pcPlayer>();
        _OriginalScale = transform.localScale;
        _BoxCollider = GetComponent<BoxCollider>();

        if (_BoxCollider)
        {
            _BoxColliderBaseSize = _BoxCollider.size;
            _BoxColliderBasePos = _BoxCollider.center;
        }
    }

    public override void pcUpdate()
    {
        float zDist = _Player.transform.position.z - transform.position.z;

        bool isWithinForwardZone = zDist > 0 && zDist < _MaxFrontDistance;
        if (_DebugLog)
        {
            Debug.Log("Shrink wall distance: " + zDist + " => " + isWithinForwardZone);
        }

        Vector3 wantedScale = isWithinForwardZone ? 
            new Vector3(_OriginalScale.x, _OriginalScale.y * _ShrinkSize, _OriginalScale.z)
            : _OriginalScale;

        transform.localScale = Vector3.Lerp(transform.localScale, wantedScale, 1.0f - Mathf.Pow(_ScaleSpeed, Time.deltaTime));

        if (_BoxCollider)
        {
            // Dividing by the current scale cancels the shrink: at 0.2 of the original height,
            // size.y becomes five times its base.
            _BoxCollider.size = new Vector3(
                _BoxColliderBaseSize.x, 
                _BoxColliderBaseSize.y * _OriginalScale.y / transform.localScale.y, 
                _BoxColliderBaseSize.z);
            // Raising the centre by half the added size keeps the collider's bottom fixed. With
            // base height b at 0.2 scale, the centre rises 2b and the box grows only upward.
            _BoxCollider.center = new Vector3(
                _BoxColliderBasePos.x, 
                _BoxColliderBasePos.y + (_BoxCollider.size.y - _BoxColliderBaseSize.y) / 2.0f, 
                _BoxColliderBasePos.z);
        }
    }

    public float _ScaleSpeed = 0.1f;
    public float _ShrinkSize = 0.2f;

    public float _MaxFrontDistance = 5;

    private pcPlayer _Player;
    private Vector3 _OriginalScale;
    private BoxCollider _BoxCollider;
    private Vector3 _BoxColliderBaseSize = Vector3.one;
    private Vector3 _BoxColliderBasePos = Vector3.one;

    public bool _DebugLog = false;
}
