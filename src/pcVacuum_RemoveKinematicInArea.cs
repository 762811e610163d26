/*
 * Makes kinematic rigidbodies dynamic when they enter its trigger colliders while the parent
 * vacuum is in use. Update turns the child colliders on only while the vacuum's IsBeingUsed is
 * true and level logic may run, and FixedUpdate moves and rotates the body to the followed
 * transform. Nothing here makes a body kinematic again.
 */
using UnityEngine;
using UnityEngine.Animations;
using Rewired;
using Cinemachine;

public class pcVacuum_RemoveKinematicInArea : MonoBehaviour
{
    public Transform _TransformToFollow = null;

    private Rigidbody _myRigidbody = null;

    private Collider[] _myColliders = null;

    private Player _RewiredPlayer = null;

    private pcPlayer_Tool_Vacuum _myVacuum = null;

    private bool _Active = false;

    void Start()
    {
        transform.position = _TransformToFollow.position;
        _myRigidbody = GetComponent<Rigidbody>();
        // Child colliders count too, and all of them start off.
        _myColliders = GetComponentsInChildren<Collider>();
        // The vacuum is looked up in the parents, so this object must sit under it.
        _myVacuum = GetComponentInParent<pcPlayer_Tool_Vacuum>();
        _RewiredPlayer = pcEngineObject.DefaultRewiredPlayer;

        for (int i = 0; i < _myColliders.Length; i++)
        {
            _myColliders[i].enabled = false;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Rigidbody otherRb = other.attachedRigidbody;
        if (otherRb != null)
        {
            if (otherRb.gameObject.CompareTag("Player"))
                return;

            // Only the kinematic flag changes; gravity and layer stay as they are.
            if (otherRb.isKinematic)
            {
                otherRb.isKinematic = false;
            }
        }
    }

    private void FixedUpdate()
    {
        _myRigidbody.MovePosition(_TransformToFollow.position);
        _myRigidbody.MoveRotation(_TransformToFollow.rotation);
    }

    private void Update()
    {
        // Paused level logic turns the colliders off once and then skips the sync.
        if (pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate() == false)
        {
            if (_Active == true)
            {
                _Active = false;
                for (int i = 0; i < _myColliders.Length; i++)
                {
                    _myColliders[i].enabled = false;
                }
            }

            return;
        }

        // The colliders are switched only when the vacuum's use flag differs from _Active.
        if (_Active != _myVacuum.IsBeingUsed)
        {
            if (_myVacuum.IsBeingUsed == true)
            {
                _Active = true;

                for (int i = 0; i < _myColliders.Length; i++)
                {
                    _myColliders[i].enabled = true;
                }
            }
            else
            {
                _Active = false;

                for (int i = 0; i < _myColliders.Length; i++)
                {
                    _myColliders[i].enabled = false;
                }
            }
        }
    }
}
