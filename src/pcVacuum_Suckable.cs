/*
 * Base for objects the suction zone affects. ApplySuck does nothing unless a subclass overrides
 * it.
 */
using UnityEngine;

public class pcVacuum_Suckable : MonoBehaviour
{
    public virtual void ApplySuck()
    {
        return;
    }
}
