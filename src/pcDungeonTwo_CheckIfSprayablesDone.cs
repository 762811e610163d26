/*
 * Polls the sprayer system every quarter second and opens the linked puzzle gate once, the first
 * time it reports everything cleaned, after which the checks stop.
 */
using UnityEngine;

public class pcDungeonTwo_CheckIfSprayablesDone : MonoBehaviour
{
    /// <summary>
    /// Starting at 0.1 brings the first check forward to 0.15 seconds instead of 0.25.
    /// </summary>
    float _CheckClock = 0.1f;
    float _CheckFrequency = 0.25f;
    bool _Success = false;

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
        _CheckClock += Time.deltaTime;
        if (_CheckClock >= _CheckFrequency)
        {
            _CheckClock = 0f;
            if (pcSprayerSystem.Instance.IsCleanedFully)
            {
                _Success = true;
                _GateToOpen.ActivateGate();
            }
        }
    }
}
