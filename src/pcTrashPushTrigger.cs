/*
 * Pushes rigidbodies tagged Trash while they are inside this trigger. Enter and exit keep a list
 * of bodies, and every physics step applies the same force to each body in the list that is still
 * active.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script is used to push trash object, but only if they are tagged as trash.
/// </summary>
public class pcTrashPushTrigger : MonoBehaviour
{
    [System.Serializable]
    public enum EDirection
    {
        Forward,
        Back,
        Right,
        Left
    }

    /// <summary>
    /// Each entering collider adds one entry, so a body with two colliders is pushed twice per
    /// step; each exit removes one entry.
    /// </summary>
    private List<Rigidbody> _myRBs = new List<Rigidbody>();
    public float _PushForce = 10f;

    public EDirection _PushDirection = EDirection.Forward;

    public ForceMode _PushForceMode = ForceMode.VelocityChange;

    public float _UpwardForce = 2f;

    private void Awake()
    {
        Renderer rendererRef = GetComponent<Renderer>();
        if(rendererRef)
        {
            rendererRef.enabled = false;
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        Rigidbody rb = other.attachedRigidbody;

        if(rb && rb.CompareTag("Trash"))
        {
            _myRBs.Add(rb);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        Rigidbody rb = other.attachedRigidbody;

        _myRBs.Remove(rb);
    }

    private void FixedUpdate()
    {
        if(_myRBs.Count > 0)
        {
            Vector3 pushDirection = transform.forward;
            switch(_PushDirection)
            {
                case EDirection.Forward:
                break;
                case EDirection.Back:
                    pushDirection = -transform.forward;
                    break;
                case EDirection.Right:
                    pushDirection = transform.right;
                    break;
                case EDirection.Left:
                    pushDirection = -transform.right;
                    break;
            }

            // Time.deltaTime is the fixed step here. With the default values and a 0.02 step, each
            // body gets 0.2 along the push axis plus 0.04 upward per step, and VelocityChange
            // ignores mass.
            pushDirection = (pushDirection * _PushForce * Time.deltaTime) + (Vector3.up * _UpwardForce * Time.deltaTime);


            for (int i = 0; i < _myRBs.Count; ++i)
            {
                // Destroyed or inactive bodies are skipped but stay in the list.
                if(_myRBs[i] && _myRBs[i].gameObject.activeSelf)
                {
                    _myRBs[i].AddForce(pushDirection, _PushForceMode);
                }
            }
        }
    }
}
