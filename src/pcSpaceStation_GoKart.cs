/*
 * Drives a kart in a straight line along its forward axis. Once it has gone _MoveDistance from its
 * spawn point, it is teleported back with a random sideways offset and a random speed, then waits
 * a random time before driving again. When _CanHitPlayer is set, touching the player plays a
 * sound, incurs a level penalty and calls the player mover's TakeDamageAndLaunch, at most once per
 * run.
 */
using UnityEngine;

public class pcSpaceStation_GoKart : MonoBehaviour
{
    void Start()
    {
        _myRB = GetComponent<Rigidbody>();
        _SpawnPos = transform.position;
        Respawn();
    }

    void FixedUpdate()
    {
        // _InitialDelay counts down only once, while _ReachedDestinationCooldown starts at -1 so
        // the first run has no extra wait.
        if(_InitialDelay > 0.0f)
        {
            _InitialDelay -= Time.deltaTime;
            return;
        }

        if (_ReachedDestinationCooldown > 0.0f)
        {
            _ReachedDestinationCooldown -= Time.deltaTime;
            return;
        }

        Vector3 nextPos = _myRB.position + transform.forward * _CurrentSpeed * Time.deltaTime;
        _myRB.MovePosition(nextPos);

        // Distance is measured from _SpawnPos, not from the offset respawn point, and compared
        // squared: the default 100 becomes 10000, so the sideways offset counts toward it.
        Vector3 toDestination = nextPos - _SpawnPos;
        if (toDestination.sqrMagnitude >= _MoveDistance * _MoveDistance)
        {
            Respawn();
            _ReachedDestinationCooldown = Random.Range(_RespawnWaitTimeMin, _RespawnWaitTimeMax);
        }
    }

    private void Respawn()
    {
        Vector3 respawnPos = _SpawnPos + transform.right * Random.Range(-_RespawnHorizontalRange, _RespawnHorizontalRange);
        transform.position = respawnPos;
        _myRB.MovePosition(respawnPos);
        _CurrentSpeed = Random.Range(_SpeedMin, _SpeedMax);
        // Re-arms the single player hit allowed per run.
        _AlreadyHitPlayer = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_CanHitPlayer)
        {
            if (!_AlreadyHitPlayer)
            {
                if (other.CompareTag("Player") && pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate())
                {
                    _SmackNoiseSFX.Play();
                    pcLevelPenaltySystem.Instance.IncurPenalty();
                    _AlreadyHitPlayer = true;

                    other.attachedRigidbody.GetComponent<pcPlayer_Mover_ECM2>().TakeDamageAndLaunch();
                }
            }
        }
    }

    public float _SpeedMin = 10;
    public float _SpeedMax = 20;

    public float _MoveDistance = 100;

    public float _RespawnWaitTimeMin = 5;
    public float _RespawnWaitTimeMax = 7;

    public float _RespawnHorizontalRange = 2;

    public float _InitialDelay = 0;

    [Header("Hitting Player?")]
    public bool _CanHitPlayer = false;

    private float _CurrentSpeed = 5;
    private float _ReachedDestinationCooldown = -1;
    private Vector3 _SpawnPos;

    private Rigidbody _myRB;
    private bool _AlreadyHitPlayer = false;

    public PC.CAudioClipList _SmackNoiseSFX;
}
