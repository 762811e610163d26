/*
 * Polls the mop system every quarter second and, the first time it reports full cleaning, opens
 * the linked puzzle gate once and stops polling.
 */
using UnityEngine;

public class pcDungeonTwo_CheckIfMopsDone : MonoBehaviour
{
    float _CheckFrequency = 0.25f;
    bool _Success = false;
    float _CheckClock = 0f;

    public pcDungeon_PuzzleGate _GateToOpen;

    // Update is called once per frame
    void Update()
    {
        if (!_Success)
        {
            CheckIfMopsDone();
        }
    }


    void CheckIfMopsDone()
    {
        // Accumulates frame time; the clock resets to zero rather than subtracting, so leftover
        // time is dropped.
        _CheckClock += Time.deltaTime;
        if (_CheckClock >= _CheckFrequency)
        {
            _CheckClock = 0f;
            if (pcMopSystem.Instance.IsCleanedFully)
            {
                _Success = true;
                _GateToOpen.ActivateGate();
            }
        }
    }
}
