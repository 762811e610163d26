/*
 * Registers for the level-ending event while alive. When the level ends, it deactivates every
 * object in _DeactivateGOs, skipping unassigned or destroyed entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcTenement_EndLevelScript : MonoBehaviour, ILevelEndingEvent
{
    private void Start()
    {
        pcEventSystem.Register<ILevelEndingEvent>(this);
    }

    private void OnDestroy()
    {
        pcEventSystem.Unregister<ILevelEndingEvent>(this);
    }

    public void OnLevelEnding()
    {
        for (int i = 0; i < _DeactivateGOs.Count; ++i)
        {
            if (_DeactivateGOs[i])
            {
                _DeactivateGOs[i].gameObject.SetActive(false);
            }
        }
    }

    public List<GameObject> _DeactivateGOs = new List<GameObject>();
}
