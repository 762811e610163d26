/*
 * One of two pressure plates that together solve a puzzle. The trigger callbacks keep a list of
 * the distinct rigidbodies on the plate, counting only the player-tagged body and bodies carrying
 * pcRichMansion_PressureWeight. Each frame the plate sets _Pressed when the list becomes non-empty
 * or empty, playing the matching sound, and moves the button toward the pressed or raised height.
 * It solves once both plates are pressed, which marks both solved and keeps them down.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcRichMansion_PressurePlate : MonoBehaviour
{
    public Transform _Button;

    /// <summary>
    /// Local Y heights of the button: resting at 0.13 and pressed lower at 0.05.
    /// </summary>
    float _NormalDownAmount = 0.13f;
    float _PressedDownAmount = 0.05f;

    public bool _Pressed = false;
    public bool _Solved = false;

    /// <summary>
    /// Bodies are stored by their attachedRigidbody, each once; colliders without a rigidbody are
    /// ignored by both callbacks.
    /// </summary>
    List<Rigidbody> _Rigidbodies = new List<Rigidbody>();

    public pcRichMansion_PuzzleCandle _PuzzleCandle;

    public pcRichMansion_PressurePlate _OtherPressurePlate;

    public PC.CAudioClipList _PressSFX;
    public PC.CAudioClipList _UnpressSFX;
    public PC.CAudioClipList _SuccessSFX;

    void OnTriggerEnter(Collider other)
    {
        var rigidbody = other.attachedRigidbody;

        if (rigidbody != null)
        {
            if (rigidbody.gameObject.CompareTag("Player"))
            {
                if (!_Rigidbodies.Contains(rigidbody))
                {
                    _Rigidbodies.Add(rigidbody);
                }
            }
            else if (rigidbody.GetComponent<pcRichMansion_PressureWeight>())
            {
                if (!_Rigidbodies.Contains(rigidbody))
                {
                    _Rigidbodies.Add(rigidbody);
                }
            }
            else
            {
                return;
            }


        }
    }

    void OnTriggerExit(Collider other)
    {
        var rigidbody = other.attachedRigidbody;

        if (rigidbody != null)
        {

            if (rigidbody.gameObject.CompareTag("Player"))
            {
                if (_Rigidbodies.Contains(rigidbody))
                {
                    _Rigidbodies.Remove(rigidbody);
                }
            }
            else if (rigidbody.GetComponent<pcRichMansion_PressureWeight>())
            {
                if (_Rigidbodies.Contains(rigidbody))
                {
                    _Rigidbodies.Remove(rigidbody);
                }
            }
            else
            {
                return;
            }
        }
    }

    void Update()
    {
        PressurePlate();
    }

    void PressurePlate()
    {
        // Once solved, _Pressed keeps its value and no press or release sounds play.
        if (!_Solved)
        {
            if (!_Pressed)
            {
                if (_Rigidbodies.Count > 0)
                {
                    _Pressed = true;
                    _PressSFX.Play();
                }
            }
            else if (_Rigidbodies.Count <= 0)
            {
                _Pressed = false;
                _UnpressSFX.Play();
            }

        }


        if (_Pressed || _Solved)
        {
            var targetPos = Vector3.up * _PressedDownAmount;
            // At one unit per second the 0.08 gap between heights is covered in 0.08 s.
            _Button.localPosition = Vector3.MoveTowards(_Button.localPosition, targetPos, Time.deltaTime);
        }
        else
        {
            var targetPos = Vector3.up * _NormalDownAmount;
            _Button.localPosition = Vector3.MoveTowards(_Button.localPosition, targetPos, Time.deltaTime);
        }

        // Solve also sets the other plate's _Solved, so whichever plate runs first solves and the
        // other does not repeat the bonus or controller call.
        if (_Pressed && _OtherPressurePlate._Pressed && !_Solved)
        {
            Solve();
        }
    }

    void Solve()
    {
        _Solved = true;
        _OtherPressurePlate._Solved = true;
        _PuzzleCandle.LightCandle();
        pcLevelBonusSystem.Instance.IncurBonus();

        var puzzleController = FindObjectOfType<pcRichMansion_PuzzleController>();
        puzzleController.OnPressurePlatePuzzleSolved();
    }


}
