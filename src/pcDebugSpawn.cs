/*
 * Runs DebugSpawn from Awake, at once when _Delay is zero or less, otherwise after _Delay seconds
 * via Invoke.
 */
using UnityEngine;

public class pcDebugSpawn : MonoBehaviour
{
    public float _Delay = 0.0f;
    public bool _AlsoTeleportBike = true;

    void Awake()
    {
        if (_Delay <= 0.0f)
        {
            DebugSpawn();
        }
        else
        {
            this.Invoke("DebugSpawn", _Delay);
        }
    }

    public void DebugSpawn()
    {
        if (!this.gameObject.activeSelf)
            return;
    }
}
