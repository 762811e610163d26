/*
 * Detaches a trigger body from the player and moves it to the player every physics step. It
 * collects Trash-tagged rigidbodies that enter, nudges each one forward and upward, and caps its
 * speed. Bodies leave the list on trigger exit, or when they are found destroyed or inactive
 * during the force pass.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcPlayer_TrashPusher : MonoBehaviour
{
    private List<Rigidbody> _Rigidbodies = new List<Rigidbody>();
    private float _MaxRigidbodyWeightAllowed = 40f;

    private pcPlayer_MoverBase _PlayerMover;
    private Rigidbody _myRB;

    private void Awake()
    {
        // The mover must be found before unparenting, while this object is still a child of the
        // player.
        _PlayerMover = GetComponentInParent<pcPlayer_MoverBase>();
        // Once detached, the body follows only through MovePosition in FixedUpdate.
        transform.parent = null;
        _myRB = GetComponent<Rigidbody>();
    }

    #region Trigger Logic

    private void OnTriggerEnter(Collider other)
    {
        Rigidbody rb = other.attachedRigidbody;
        if (rb != null)
        {
            // Accepts only Trash-tagged bodies that are not on layer 6.
            if (!rb.gameObject.CompareTag("Trash") || rb.gameObject.layer == 6)
            {
                return;
            }

            // Bodies heavier than 40 are never tracked.
            if (rb.mass > _MaxRigidbodyWeightAllowed)
            {
                return;
            }

            if (rb.isKinematic)
            {
                // Kinematic bodies are made dynamic so the pushing forces can move them.
                rb.isKinematic = false;
            }
            
            // Add to list
            if (!_Rigidbodies.Contains(rb))
            {
                _Rigidbodies.Add(rb);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Rigidbody rb = other.attachedRigidbody;
        if (rb != null)
        {
            if (!rb.gameObject.CompareTag("Trash"))
            {
                return;
            }

            // Remove from list
            if(_Rigidbodies.Contains(rb))
            {
                _Rigidbodies.Remove(rb);
            }
        }
    }

    #endregion
    
    private void FixedUpdate()
    {
        _myRB.MovePosition(_PlayerMover.transform.position);
        
        ApplyRigidbodyForces();
    }

    private void ApplyRigidbodyForces()
    {
        // Sprint-push rigidbodies away
        Vector3 playerForwardDir = _PlayerMover.transform.forward + (Vector3.up * 0.5f);
        
        int c = _Rigidbodies.Count;
        if (c > 0)
        {
            // Iterating backward lets RemoveAt drop entries without skipping the next one.
            for (int i = c - 1; i >= 0; i--)
            {
                if (_Rigidbodies[i] == null || !_Rigidbodies[i].gameObject.activeInHierarchy)
                {
                    _Rigidbodies.RemoveAt(i);
                    if (_Rigidbodies.Count <= 0)
                    {
                        break;
                    }
                    continue;
                }

                if (_Rigidbodies[i].useGravity && Mathf.Abs(_Rigidbodies[i].position.y - transform.position.y) < _MaxRigidbodyWeightAllowed)
                {
                    // Pushes along the player's forward, tilted up by half a unit.
                    _Rigidbodies[i].AddForce(playerForwardDir * 0.25f);

                    Vector3 totalloonVel = _Rigidbodies[i].velocity;
                    float speedClamp = 0.25f;
                
                    // Upward speed is capped at 0.25 while falling speed is left alone. X and z
                    // are each clamped to ±0.25, so flat speed stays under about 0.35.
                    if (totalloonVel.y > speedClamp)
                    {
                        totalloonVel.y = speedClamp;
                    }

                    float x = Mathf.Clamp(totalloonVel.x, -speedClamp, speedClamp);
                    float z = Mathf.Clamp(totalloonVel.z, -speedClamp, speedClamp);

                    totalloonVel.x = x;
                    totalloonVel.z = z;
                    
                    _Rigidbodies[i].velocity = totalloonVel;
                }
            }
        }
    }
}
