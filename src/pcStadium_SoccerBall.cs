/*
 * Kicks the ball whenever the player collides with it: it optionally adds the horizontal part of
 * the collision's relative velocity, then pushes the ball away from the player and upward. The
 * kick sound has a cooldown.
 */
using UnityEngine;

public class pcStadium_SoccerBall : MonoBehaviour
{
    private Rigidbody _myRB;

    void Start()
    {
        _myRB = GetComponent<Rigidbody>();
    }

    public void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            if (_InheritVelocity)
            {
                Vector3 playerVelocity = other.relativeVelocity;
                playerVelocity.y = 0;
                // Only horizontal speed is inherited, scaled by _InheritVelocityMul.
                _myRB.AddForce(playerVelocity * _InheritVelocityMul, ForceMode.VelocityChange);
            }

            Vector3 diff = transform.position - other.gameObject.transform.position;
            diff.y = 0;
            diff.Normalize();
            // With the defaults and VelocityChange, each touch adds 2 units/s away from the player
            // and 1 upward. If the player is straight above, Normalize yields zero and only the
            // upward part applies.
            _myRB.AddForce(diff * _ForwardForce + Vector3.up * _UpwardForce, _ForceMode);

            // _LastKickSFXTime starts at 0, so touches during the first _KickSFXCoolDown seconds
            // of play are silent.
            if (Time.time - _LastKickSFXTime > _KickSFXCoolDown)
            {
                _LastKickSFXTime = Time.time;
                _KickSFX.Play();
            }
        }
    }

    void Update()
    {

    }

    public float _ForwardForce = 2;
    public float _UpwardForce = 1;
    public ForceMode _ForceMode = ForceMode.VelocityChange;

    public bool _InheritVelocity = true;
    public float _InheritVelocityMul = 1.0f;

    [Header("Juice")]
    public PC.CAudioClipList _KickSFX;
    private float _LastKickSFXTime;
    public float _KickSFXCoolDown = 0.5f;
}
