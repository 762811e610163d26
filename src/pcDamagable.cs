/*
 * Tracks health for an object. When damage from any caller brings it to zero or below, it plays
 * the optional death sound and effect and sends MsgDamagableDied to the object's components;
 * smaller hits send MsgDamagableGotDamage instead. Collisions, explosion messages and a context
 * menu item all route through DealDamage.
 */
using UnityEngine;


public class pcDamagable : MonoBehaviour
{
    public float _Health = 100;

    [Header("Juice")]
    public bool _OnKilledSFXPlay = true;
    public PC.CAudioClipList _OnKilledSFX;

    public bool _OnKilledVFXPlay = true;
    public GameObject _OnKilledVFX;
    public float _OnKilledVFXScale = 1f;

    protected float _MaxHealth = 100;

    [Header("Kill by Collision")]
    public bool _CollisionKill = false;
    public float _CollisionKillMinSpeed = 5f;


    /// <summary>
    /// Exactly zero health counts as dead, and once dead every damage path returns early.
    /// </summary>
    public bool IsDead { get { return _Health <= 0; } }

    void Awake()
    {
        _MaxHealth = _Health;

        // Only an unparented VFX object, such as a prefab, is copied under this object at its
        // local origin, then scaled and hidden. One already in the hierarchy is used as it is.
        if (_OnKilledVFX && _OnKilledVFX.transform.parent == null)
        {
            _OnKilledVFX = Instantiate(_OnKilledVFX, transform);
            _OnKilledVFX.name += " - instanced";
            _OnKilledVFX.transform.localPosition = Vector3.zero;
            _OnKilledVFX.transform.localRotation = Quaternion.identity;
            _OnKilledVFX.transform.localScale *= _OnKilledVFXScale;
            _OnKilledVFX.gameObject.SetActive(false);
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (IsDead == true)
            return;

        if (_CollisionKill)
        {
            if (collision.relativeVelocity.magnitude > _CollisionKillMinSpeed)
            {
                // Dealing twice the current health always ends at or below zero; for example, 30
                // health takes 60 and lands at -30.
                DealDamage(_Health * 2, collision.gameObject);
            }
        }
    }
        
    public void DealDamage(float inAmount, GameObject inAttacker)
    {
        if (IsDead == true)
            return;

        _Health -= inAmount;
        if (_Health <= 0)
        {
            // Killed SFX..
            if (_OnKilledSFXPlay && _OnKilledSFX != null)
            {
                _OnKilledSFX.Play3D(transform.position);
            }

            // Killed VFX..
            if (_OnKilledVFXPlay && _OnKilledVFX)
            {
                _OnKilledVFX.gameObject.SetActive(true);

                ParticleSystem partS = _OnKilledVFX.GetComponent<ParticleSystem>();
                if (partS)
                {
                    partS.Play(true);
                }
            }
                        
            // Send Messages
            SendMessage("MsgDamagableDied", inAttacker, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            SendMessage("MsgDamagableGotDamage", inAttacker, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void MsgExplosionHit(pcExplosionSystem.CExplosionInstance inExplosion)
    {
        // Mathf.Lerp clamps the factor to 0..1, so with min 10, max 50 and factor 0.25 the hit
        // deals 20.
        float damageInflicted = Mathf.Lerp(inExplosion._DamageMin, inExplosion._DamageMax, inExplosion._DistanceMul);
        if (damageInflicted > 0)
            DealDamage(damageInflicted, inExplosion._SourceGO);
    }

    [ContextMenu("Destroy")]
    void DestroyInEditor()
    {
        DealDamage(_Health * 2, this.gameObject);
    }
}
