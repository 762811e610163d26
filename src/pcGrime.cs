/*
 * Cleanable grime with a health value. OnHitByGrimeBuster takes health away and starts a shake.
 * The first time health drops below zero, BreakIntoGrime replaces the grime with small physics
 * pieces, counts it as cleaned, hides it and tells ICleaned handlers. Awake counts each spawn,
 * turns the grime to a random yaw and shows one mesh variant. OnLevelUpdate plays the shake around
 * a stored base position and breaks grime that has fallen below the ground check height.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using PC;

public class pcGrime : pcLevelMonoBehavior
{
    public interface ICleaned : IEventSystemHandler
    {
        void OnGrimeCleaned(pcGrime inGrime);
    }

    //// probably just for breaking into bits
    public GameObject _LittleGrimePrefab;
    public ParticleSystem _PoofVFX;

    /// <summary>
    /// This reads only _GrimeHealth, so a health of exactly 0 already counts as not alive.
    /// </summary>
    public bool IsGrimeAlive
    {
        get
        {
            if (_GrimeHealth <= 0.0f) {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// The shake offsets are added to this position, and the grime is moved back to it when the
    /// shake ends.
    /// </summary>
    private Vector3 _BasePos;
    public bool _CheckIfFellUnderGround = false;

    [Header("Cleaning Shake")]
    public bool _DoShakeOnHit = true;
    public float _ShakeAmount = 0.06f; // adjusts how strong the shaking is
    public float _ShakeDuration = 0.5f; // in seconds
    public float _ShakeInterval = 0.05f; // adjusts how fast the shaking occurs
    private float _CurrentShakeTimer = 0.0f;
    private float _CurrentShakePositionChangeTimer = 0.0f;

    public bool _RandomizeMeshVariants = true;
    public GameObject _MeshVariantHolder;



    private void Awake()
    {
        ++pcGrimeSystem.Instance._GrimeSpawned;

        // grab starting pos for shaking on hits
        _BasePos = transform.position;

        // random direction I look in
        Vector3 euler = transform.eulerAngles;
        // The int overload leaves out its upper bound, so the added yaw is a whole number from 0
        // to 359 degrees.
        euler.y += Random.Range(0,360);
        transform.eulerAngles = euler;

        if (_RandomizeMeshVariants)
        {
            if (_MeshVariantHolder == null) { return; }

            MeshRenderer[] meshVariants = _MeshVariantHolder.GetComponentsInChildren<MeshRenderer>();
            // The int range leaves out Length, so the index is always a valid variant. With no
            // renderers, the loop below does nothing.
            int index = Random.Range(0, meshVariants.Length);

            for (int i = 0; i < meshVariants.Length; i++)
            {
                if (i == index)
                {
                    meshVariants[i].gameObject.SetActive(true);
                }
                else
                {
                    meshVariants[i].gameObject.SetActive(false);
                }
            }
        }
    }
    public void BreakIntoGrime(Vector3 velocityDirection)
    {
        // break me up
        int numPieces = 3;
        // Each piece spawns 5 cm up, plus up to ±0.3 on x and z and 0 to 0.2 upward. Every piece
        // gets the same impulse, velocityDirection.
        for (int i = 0; i < numPieces; i++)
        {
            Vector3 randomOffset = Vector3.zero;
            randomOffset += Random.Range(-0.3f, 0.3f) * Vector3.forward;
            randomOffset += Random.Range(-0.3f, 0.3f) * Vector3.right;
            randomOffset += Random.Range(0.0f, 0.2f) * Vector3.up;

            if (_LittleGrimePrefab != null)
            {
                var pieceRespawn = Instantiate(_LittleGrimePrefab, transform.position + Vector3.up * 0.05f + randomOffset, Quaternion.identity);
                var pieceRB = pieceRespawn.GetComponent<Rigidbody>();
                pieceRB.AddForce(velocityDirection, ForceMode.Impulse);
            }

        }

        if (_PoofVFX != null)
        {
            _PoofVFX.Play();
            // The VFX is detached before this object is deactivated below. A deactivated parent
            // would also deactivate the particle system and cut off the poof.
            _PoofVFX.transform.parent = null;
        }

        ++pcGrimeSystem.Instance._GrimeCleaned;
        gameObject.SetActive(false);

        // This runs after deactivation. The lambda passes this grime to OnGrimeCleaned for each
        // handler that pcEventSystem gives it.
        pcEventSystem.Execute<ICleaned>((x, y) => { x.OnGrimeCleaned(this); });
    }


    public float _GrimeHealth = 1.0f;
    /// <summary>
    /// This latch makes hits call BreakIntoGrime only once, even though later hits keep lowering
    /// health.
    /// </summary>
    private bool _GrimeAlive = true;



    public void OnHitByGrimeBuster(float bustAmount, Vector3 velocityDirection)
    {
        // shake I'm getting hit!!
        if (_CurrentShakeTimer <= 0.0f)
        {
            // The base is taken only when no shake is running. A hit during a shake would
            // otherwise anchor to an already jittered position.
            _BasePos = transform.position;
        }
        _CurrentShakeTimer = _ShakeDuration;

        // Example: health 1.0 with hits of 0.5 goes 0.5, then 0.0, then -0.5. The grime only
        // breaks on the third hit, because the check is strictly below zero.
        _GrimeHealth -= bustAmount;
        if (_GrimeHealth < 0.0f)
        {
            if (_GrimeAlive)
            {
                _GrimeAlive = false;
                BreakIntoGrime(velocityDirection);
            }
        }
    }

    public override void OnLevelUpdate()
    {
        base.OnLevelUpdate();

        // The return skips the shake for this frame.
        if (_CheckIfFellUnderGround && transform.position.y < -10.0f)
        {
            BreakIntoGrime(Vector3.up);
            return;
        }

        if (_DoShakeOnHit && _CurrentShakeTimer > 0.0f)
        {
            // Example: a 0.5 s shake with a 0.05 s interval moves the grime about ten times. Each
            // move lands within ±0.06 on x and z of the base, and y stays the same.
            _CurrentShakeTimer -= Time.deltaTime;
            if (_CurrentShakeTimer < 0.0f)
            {
                transform.position = _BasePos;
                return;
            }

            _CurrentShakePositionChangeTimer -= Time.deltaTime;
            if (_CurrentShakePositionChangeTimer <= 0.0f)
            {
                _CurrentShakePositionChangeTimer = _ShakeInterval;

                float randomOffsetX = Random.Range(-_ShakeAmount, _ShakeAmount);
                float randomOffsetZ = Random.Range(-_ShakeAmount, _ShakeAmount);
                transform.position = _BasePos + new Vector3(randomOffsetX, 0.0f, randomOffsetZ);
            }
        }
    }
}
