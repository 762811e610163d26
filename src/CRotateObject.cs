//Script to rotate an object on a vector-space at a speed

using UnityEngine;

public class CRotateObject : MonoBehaviour
{
    public Vector3 _Axis = Vector3.up;
    public float _Speed = 10.0f;
    public Space _Space = Space.Self;

    void Start() { }

    void Update()
    {
        // Speed is in degrees per second, scaled by frame time.
        transform.Rotate(_Axis, _Speed * Time.deltaTime, _Space);
    }
}
