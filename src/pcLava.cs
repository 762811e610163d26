/*
 * Reacts to any non-trigger collider touching it, by contact or by trigger. Players are knocked by
 * an impact force with a short cooldown, other rigidbodies are thrown upward, the touched object
 * gets MsgTouchedLava, and a pooled burn effect and sound play at its position.
 */
using PC;
using UnityEngine;


public class pcLava : MonoBehaviour
{
    public enum EKnocPlayerForceType
    {
        Upward,
        FromCenter
    }

    public bool  _DouseFire           = true;

    public bool  _KnockPlayer         = true;
    public float _KnockPlayerForce    = 10.0f;

    public CAudioClipList _BurnSFX    = new CAudioClipList();
    public CGameObjectStaticPool _BurnVFXPool;
    public bool _OnCooldownForPlayer;

    private ParticleSystem _BurnVFX;

    public EKnocPlayerForceType _KnockPlayerForceType;

    void Start()
    {
        if (_BurnVFXPool == null)
        {
            Debug.LogError("No object pool assigned. An object pool must be used for burn VFX.");
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        HandleCollisionEnter(collision.collider);
    }

    public void OnTriggerEnter(Collider other)
    {
        HandleCollisionEnter(other);
    }

    private void HandleCollisionEnter(Collider other)
    {
        // Trigger colliders are ignored, and so is everything while this component is inactive or
        // disabled.
        if (!isActiveAndEnabled || other.isTrigger)
            return;

        if (_KnockPlayer && other.CompareTag("Player") && !_OnCooldownForPlayer)
        {
            var mover = other.GetComponent<IPlayerMover>();
            Vector3 forceDir = Vector3.up;

            switch (_KnockPlayerForceType)
            {
                case EKnocPlayerForceType.Upward:
                    forceDir = Vector3.up;
                    break;
                case EKnocPlayerForceType.FromCenter:
                    // FromCenter pushes along the normalized line from the lava's origin to the
                    // player's origin.
                    forceDir = (other.gameObject.transform.position - this.transform.position).normalized;
                    break;
            }

            mover.ApplyImpactForce(forceDir * _KnockPlayerForce);

            _OnCooldownForPlayer = true;
            // The flag blocks further player knocks for 0.25 seconds. During that time, a player
            // with an attached rigidbody falls through to the rigidbody branch instead.
            Invoke(nameof(PlayerCooldownReset), 0.25f);
        }
        else if (other.attachedRigidbody != null)
        {
            // The velocity change adds _KnockPlayerForce upward plus up to 2 units sideways on X
            // and Z.
            other.attachedRigidbody.AddForce(_KnockPlayerForce * Vector3.up + new Vector3(Random.Range(-2f, 2f), 0, Random.Range(-2f, 2f)), ForceMode.VelocityChange);
        }

        other.gameObject.SendMessage("MsgTouchedLava", this, SendMessageOptions.DontRequireReceiver);

        // add burning vfx
        GameObject obj = _BurnVFXPool.SpawnInactive();
        obj.SetActive(true);
        ParticleSystem psystem = obj.transform.GetComponent<ParticleSystem>();
        obj.transform.position = other.gameObject.transform.position;
        psystem.Play();

        if (_BurnSFX != null)
        {
            _BurnSFX.Play3D(other.gameObject.transform.position);
        }
    }

    private void PlayerCooldownReset()
    {
        _OnCooldownForPlayer = false;
    }
}
