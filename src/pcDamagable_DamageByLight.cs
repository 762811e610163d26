/*
 * Forwards light damage to the pcDamagable fetched in Awake on the same object, and skips the call
 * once that object is dead.
 */
using UnityEngine;

public class pcDamagable_DamageByLight : MonoBehaviour
{
    private pcDamagable _myDamagable;

    void Awake()
    {
        _myDamagable = GetComponent<pcDamagable>();
    }


    public void DealDamage(float inDamage, GameObject inAttacker)
    {
        if (_myDamagable.IsDead)
            return;

        _myDamagable.DealDamage(inDamage, inAttacker);
    }
}
