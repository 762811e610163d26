/*
 * Spawns an explosion through pcExplosionSystem at this object's position, either on request or,
 * when enabled, on receiving MsgDamagableDied. It also draws its radius while the object is
 * selected.
 */
using UnityEngine;

public class pcExplosive : MonoBehaviour
{
    public float  _Radius = 1.0f;
    public float  _PushForce = 1.0f;

    public pcExplosionScriptableObject     _ExplosionDefinition;

    [Header("Conditions")]
    public bool  _ExplodeOnKilled;

    public bool  HasExploded { get; private set; }

    public void TriggerExplosion()
    {
        HasExploded = true;
        pcExplosionSystem.SpawnExplosion(this.gameObject, this.transform.position, _Radius, _PushForce, _ExplosionDefinition);
    }

    public void MsgDamagableDied(GameObject inAttacker)
    {
        // HasExploded limits death-triggered explosions to one, but TriggerExplosion itself never
        // checks it.
        if (_ExplodeOnKilled && !HasExploded)
        {
            TriggerExplosion();
        }
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(this.transform.position, _Radius);
    }
}
