//Script to rotate an object on a vector-space at a speed

using UnityEngine;

public class CRotateObjectFixedUpdate : MonoBehaviour
{
    public Vector3 _Axis = Vector3.up;
    public float _Speed = 10.0f;
    public Space _Space = Space.Self;

    //Called at a steady update so it will go smooth on top of animation
    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so speed stays degrees per
        // second.
        transform.Rotate(_Axis, _Speed * Time.deltaTime, _Space);
    }
}
