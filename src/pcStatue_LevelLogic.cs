/*
 * Registers for the level-ending event on Start and unregisters on destroy. When the level ends,
 * it deactivates each object in _OnEndDisappearObjects, skipping empty or destroyed entries.
 */
using UnityEngine;

public class pcStatue_LevelLogic : MonoBehaviour, ILevelEndingEvent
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
        for(int iDeactivateGoIndex = 0; iDeactivateGoIndex <_OnEndDisappearObjects.Length; iDeactivateGoIndex++)
        {
            if (_OnEndDisappearObjects[iDeactivateGoIndex])
            {
                _OnEndDisappearObjects[iDeactivateGoIndex].SetActive(false);
            }
        }
    }

    public GameObject[] _OnEndDisappearObjects;
}
