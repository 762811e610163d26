using UnityEngine;
using UnityEngine.AI;

public class CRigidBodyKinematicUntilCollison : MonoBehaviour
{
    public float _MinRelativeVelocity = 1; // if negative will allow for any collision to trigger event
    public float _InheritVelocityFactor = 1; /// if positive, whenever we collide we will increase the velocity (and affect its direction) on whatever I save inside inddside the collision 
    public bool _DisableNavMeshObstacle = true;
    
    private Rigidbody _myRB;
    private NavMeshObstacle _NavMeshObstacle;

    void Awake()
    {
        _myRB = GetComponent<Rigidbody>();
        // Starts kinematic so the body holds still until a hard enough hit.
        _myRB.isKinematic = true;

        _NavMeshObstacle = GetComponent<NavMeshObstacle>();
    }

    void Start()
    {
        // Squared once so it can be compared against sqrMagnitude. A threshold of 2 becomes 4,
        // which also makes Start unsafe to run twice.
        if(_MinRelativeVelocity > 0)
        {
            _MinRelativeVelocity *= _MinRelativeVelocity;
        }
    }


    public void OnCollisionEnter(Collision collision)
    {
        if (!isActiveAndEnabled)
            return;

        if (_MinRelativeVelocity <= 0 || collision.relativeVelocity.sqrMagnitude >= _MinRelativeVelocity)
        {
            _myRB.isKinematic = false;

            if (_InheritVelocityFactor > 0)
            {
                var vel = collision.relativeVelocity * _InheritVelocityFactor * (pcGameSettings.Instance ? pcGameSettings.Instance._RigidBodyKinematicCollision_KnockFactor : 1);
                // The vertical part is flipped upward so a hit from above still lifts the object.
                if (vel.y < 0)
                    vel.y = -vel.y;

                _myRB.AddForce(vel, ForceMode.VelocityChange);
            }

            if(_DisableNavMeshObstacle)
            {
                if (_NavMeshObstacle)
                {
                    _NavMeshObstacle.enabled = false;
                }
            }
            
            // Disabling makes this a one-shot; later collisions are ignored through the
            // isActiveAndEnabled check.
            this.enabled = false;


        }


    }
}
