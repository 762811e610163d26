/*
 * Keeps a rigidbody and a set of transforms pinned to this object's position, each with its own
 * vertical offset: the rigidbody through MovePosition in physics steps, the transforms set
 * directly every frame.
 */
using UnityEngine;

public class pcDungeon_MoveRigidbodyToMyPosition : MonoBehaviour
{
    public Rigidbody _RigidbodyToMove;
    public Transform[] _TransformsToMove;
    public float _TransformOffset = -0.5f;
    public float _RigidbodyOffset = 0.5f;

    private void FixedUpdate()
    {
        Vector3 posToBe = transform.position;
        posToBe.y += _RigidbodyOffset;
        _RigidbodyToMove.MovePosition(posToBe);
    }

    void Update()
    {
        for(int i = 0; i < _TransformsToMove.Length;i++)
		{
            Vector3 posToBe = transform.position;
            posToBe.y += _TransformOffset;
            _TransformsToMove[i].position = posToBe;
        }
    }
}
