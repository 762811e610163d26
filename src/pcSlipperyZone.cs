/*
 * Trigger zone that keeps a list of rigidbodies inside it and periodically pushes them along their
 * current motion. OnTriggerEnter filters out unwanted colliders and adds each object once,
 * OnTriggerExit removes it, and FixedUpdate applies the slide force once per update interval. The
 * zone can also return itself to the object pool that initialised it, or destroy itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcSlipperyZone : MonoBehaviour
{
    [Header("Slip Hoomans")]
    public bool _SlipHoomans = true;
    public float _HoomanSlipForwardImpulse = 2f;
    public float _HoomanSlipUpwardImpulse = 3f;
    public float _HoomanSlipTorque = 180f;
    public ForceMode _HoomanSlipImpulseMode = ForceMode.Impulse;

    [Header("Slide RigidBodies")]
    public bool _SlideRBs = true;
    public float _SlideForce = 1f;
    public ForceMode _SlideForceMode = ForceMode.Impulse;

    [Header("Updating Settings")]
    public float _SlippingUpdateInterval = 0.2f;
    /// <summary>
    /// Accumulates Time.deltaTime, which inside FixedUpdate is the fixed step.
    /// </summary>
    protected float _SlippingUpdateTimer;

    public void ClearCurrentColliders()
    {
        if (_Colliders != null)
            _Colliders.Clear();
    }

    [System.Serializable]
    protected struct CCollisionInfo
    {
        public GameObject _GameObject;
        public Rigidbody _RigidBody;
    }
    protected List<CCollisionInfo> _Colliders = new List<CCollisionInfo>();

    private void FixedUpdate()
    {
        // Zero or less applies force every physics step; 0.2 with a 0.02 step applies it every 10
        // steps.
        if (_SlippingUpdateInterval > 0f)
        {
            _SlippingUpdateTimer += Time.deltaTime;
            if (_SlippingUpdateTimer < _SlippingUpdateInterval)
                return;
            _SlippingUpdateTimer = 0f;
        }

        for (int i = 0; i < _Colliders.Count; ++i)
        {
            // Destroyed objects are skipped but stay in the list until exit or clear.
            if (_Colliders[i]._GameObject)
            {
                HandleCollisionStay(_Colliders[i]);
            }
        }
    }

    private void OnDisable()
    {
        // Emptying the list on disable means it is rebuilt from fresh trigger enters after
        // re-enabling.
        _Colliders.Clear();
    }

    public void OnTriggerEnter(Collider other)
    {
        // Trigger colliders are ignored unless they are tagged pcHooman.
        if (other.isTrigger && !other.gameObject.CompareTag("pcHooman"))
            return;

        if (other.gameObject.CompareTag("Player"))
            return;

        // Colliders on this zone's own parent chain or itself are excluded.
        if (transform.IsChildOf(other.transform))
            return;

        if (transform == other.transform ||
            transform.parent == other.transform)
            return;

        // An object with several colliders fires several enters; this check adds it only once.
        bool isAlreadyInList = false;
        for (int i = 0; i < _Colliders.Count; ++i)
        {
            if (_Colliders[i]._GameObject == other.gameObject)
            {
                isAlreadyInList = true;
                break;
            }
        }

        if (!isAlreadyInList)
        {
            // Only a Rigidbody on the collider's own GameObject counts, not one on a parent.
            var rb = other.gameObject.GetComponent<Rigidbody>();
            if (rb)
            {
                _Colliders.Add(new CCollisionInfo { _GameObject = other.gameObject, _RigidBody = rb });
            }
        }
    }

    public void OnTriggerExit(Collider other)
    {
        // Removes the entry on the first exit, even if another collider of the same object is
        // still inside.
        for (int i = 0; i < _Colliders.Count; ++i)
        {
            if (_Colliders[i]._GameObject == other.gameObject)
            {
                _Colliders.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Pushes along the body's velocity direction, or a random horizontal one when it is still,
    /// tilted upward. For example, (1,0,0) becomes (1,0.2,0) normalised, about (0.98,0.2,0).
    /// Kinematic bodies are left alone.
    /// </summary>
    protected void HandleCollisionStay(CCollisionInfo inCollision)
    {
        var rb = inCollision._RigidBody;
        Vector3 moveNorm = Vector3.zero;
        if (!rb.isKinematic)
        {
            {
                if (!rb.isKinematic)
                    moveNorm = rb.velocity.normalized;
                if (moveNorm == Vector3.zero)
                {
                    moveNorm = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f)).normalized;
                }
            }
        }

        if (!rb.isKinematic && _SlideRBs)
        {
            moveNorm.y = 0.2f;
            moveNorm.Normalize();
            rb.AddForce(moveNorm * _SlideForce, _SlideForceMode);
        }
    }

    private PC.CGameObjectStaticPool _myPool;
    public void DestroyOrReturnToPool()
    {
        // _myPool is set only by MsgObjectPoolInitialized; without it the object is destroyed.
        if (_myPool)
        {
            _myPool.ReturnToPoolAndDeactivate(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void MsgObjectPoolInitialized(PC.CGameObjectStaticPool inPool)
    {
        _myPool = inPool;
    }

    public void MsgObjectPoolReturn(GameObject inPrefab)
    {

    }
}
