/*
 * Squashes this object's height while the player is farther along +X than it. Otherwise it
 * restores the height, easing toward the target scale each frame.
 */
using UnityEngine;

public class pcMall_HideWall : MonoBehaviour
{
    private void Start()
    {
        _Player = FindObjectOfType<pcPlayer>();
        _OriginalScale = transform.localScale;
    }

    void Update()
    {
        CheckPlayerPosition();
    }

    private void CheckPlayerPosition()
    {
        Vector3 wantedScale = _OriginalScale;

        if (_Player.transform.position.x > transform.position.x)
        {
            wantedScale = new Vector3(_OriginalScale.x, _OriginalScale.y * _ShrinkSize, _OriginalScale.z);
        }

        // The blend factor is frame-rate independent: with _ScaleSpeed 0.1, one second closes 90%
        // of the gap, since 1 - 0.1^1 = 0.9.
        transform.localScale = Vector3.Lerp(transform.localScale, wantedScale, 1.0f - Mathf.Pow(_ScaleSpeed, Time.deltaTime));
    }

    private pcPlayer _Player;
    private Vector3 _OriginalScale;

    public float _ScaleSpeed = 0.1f;
    public float _ShrinkSize = 0.2f;
}
