/*
 * Watches a set of pressure plates and acts on the first frame that all of them report _Pressed.
 * It opens the gate once and plays a success sound half a second later. _Success then stops all
 * further checks, so releasing a plate afterwards changes nothing.
 */
using System.Collections;
using UnityEngine;

public class pcPressurePlateManager : MonoBehaviour
{
    void Update()
    {
        if(_Success == true)
        {
            return;
        }

        CheckIfAllPlatesSuccess();
    }

    private void CheckIfAllPlatesSuccess()
    {
        // An empty _Plates array passes this check, so the gate opens on the first Update.
        for (uint iPlateIndex = 0; iPlateIndex < _Plates.Length; iPlateIndex++)
        {
            if (_Plates[iPlateIndex]._Pressed == false)
            {
                return;
            }
        }

        _GateToOpen.ActivateGate();
        _Success = true;

        StartCoroutine(DelayedFinalSFX());
    }

    IEnumerator DelayedFinalSFX()
    {
        yield return new WaitForSeconds(0.5f);
        _SuccessSFX.Play();
    }

    public pcPressurePlate[] _Plates;
    public pcDungeon_PuzzleGate _GateToOpen;
    private bool _Success = false;

    public PC.CAudioClipList _SuccessSFX;
}
