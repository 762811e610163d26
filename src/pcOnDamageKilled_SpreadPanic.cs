/*
 * Holds a radius setting and receives the MsgDamagableDied message.
 */
using UnityEngine;

public class pcOnDamageKilled_SpreadPanic : MonoBehaviour
{
    public float _Radius = 10.0f;

    public void MsgDamagableDied(GameObject inAttacker)
    {

    }
}
