/*
 * Keeps a list of light-damagable objects inside this trigger and, on every level update, deals
 * each of them damage scaled by frame time.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcTriggerDealingLightDamage : pcLevelMonoBehavior
{
    public float _DamagePerSecond = 20.0f;
                    
    private List<pcDamagable_DamageByLight> _Damagables = new List<pcDamagable_DamageByLight>();

    public void OnTriggerEnter(Collider other)
    {
        // Colliders are resolved to their rigidbody's object, so several colliders of one body
        // count as one entry.
        GameObject ownerGO = other.attachedRigidbody ? other.attachedRigidbody.gameObject : other.gameObject;
        pcDamagable_DamageByLight damagable = ownerGO.GetComponent<pcDamagable_DamageByLight>();

        if (damagable && !_Damagables.Contains(damagable))
        {
            _Damagables.Add(damagable);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        GameObject ownerGO = other.attachedRigidbody ? other.attachedRigidbody.gameObject : other.gameObject;
        pcDamagable_DamageByLight damagable = ownerGO.GetComponent<pcDamagable_DamageByLight>();

        if (damagable && _Damagables.Contains(damagable))
        {
            _Damagables.Remove(damagable);
        }
    }

    public override void OnLevelUpdate()
    {
        base.OnLevelUpdate();
        for (int i = 0; i < _Damagables.Count; i++)
        {
            if (_Damagables[i])
            {
                // Damage per frame is the rate times the frame time, so 20 per second at 0.02 s
                // deals 0.4. Destroyed entries are skipped.
                _Damagables[i].DealDamage(_DamagePerSecond * Time.deltaTime, this.gameObject);
            }
        }
    }
}
