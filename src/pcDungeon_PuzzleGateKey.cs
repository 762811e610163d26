/*
 * Each time this object is enabled, it adds one activation to the assigned gate.
 */
using UnityEngine;

public class pcDungeon_PuzzleGateKey : MonoBehaviour
{
    public pcDungeon_PuzzleGate _Gate;

    private void OnEnable()
    {
        _Gate.ActivateGate();
    }
}
