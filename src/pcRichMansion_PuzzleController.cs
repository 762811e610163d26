/*
 * Tracks the three mansion puzzles and unlocks the all-puzzles achievement once all three are
 * reported solved; each callback sets its flag and checks again.
 */
using UnityEngine;

public class pcRichMansion_PuzzleController : MonoBehaviour
{
    public pcAchivementDefinitionObject _AllPuzzlesSolvedAchievement;

    bool _PressureSolved = false;
    bool _ClockSolved = false;
    bool _HauntedSolved = false;

    public void OnPressurePlatePuzzleSolved()
    {
        _PressureSolved = true;
        CheckIfAllSolved();
    }

    public void OnClockPuzzleSolved()
    {
        _ClockSolved = true;
        CheckIfAllSolved();
    }

    public void OnHauntedObjectPuzzleSolved()
    {
        _HauntedSolved = true;
        CheckIfAllSolved();
    }

    void CheckIfAllSolved()
    {
        // Returns early when no achievement is assigned or it already reports unlocked, so Unlock
        // is not called again.
        if (_AllPuzzlesSolvedAchievement == null || _AllPuzzlesSolvedAchievement.IsUnlocked())
        {
            return;
        }
        
        if (_PressureSolved && _ClockSolved && _HauntedSolved)
        {
            _AllPuzzlesSolvedAchievement.Unlock();
        }
    }

}
