/*
 * A floor button that drives the lift while a Player-tagged collider is inside its trigger.
 * Entering moves the button mesh to its pressed position and starts the up or down lift sound.
 * Each Update while inside shows the pressed material and steps the lift in the direction
 * _RaiseLift selects. Leaving restores the mesh and material and stops the sounds.
 */
using UnityEngine;

public class pcWarehouse_LiftButton : MonoBehaviour
{
    public MeshRenderer _ButtonMesh;

    public Material _DefaultButtonMaterial;

    public Material _PressedButtonMaterial;
    
    public pcWarehouse_LiftBehavior _LiftBehavior;

    /// <summary>
    /// Set on any Player-tagged enter and cleared on any Player-tagged exit, with no count of
    /// overlapping colliders.
    /// </summary>
    private bool _PlayerInTrigger;

    public bool _RaiseLift = true;

    private Vector3 _DefaultLocalPosition;
    
    private Vector3 _LowerPressedLocalPosition;

    /// <summary>
    /// At 0 the pressed position equals the default one, so the mesh does not visibly move.
    /// </summary>
    private float _LowerPressedAmount = 0;

    private void Start()
    {
        SetupLocalPositions();
    }

    private void SetupLocalPositions()
    {
        _DefaultLocalPosition = _ButtonMesh.transform.localPosition;

        _LowerPressedLocalPosition = new Vector3(
            _DefaultLocalPosition.x,
            _DefaultLocalPosition.y - _LowerPressedAmount,
            _DefaultLocalPosition.z);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _ButtonMesh.transform.localPosition = _LowerPressedLocalPosition;
            _PlayerInTrigger = true;
            if (_RaiseLift)
            {
                _LiftBehavior.StartRaiseLift();
            }
            else
            {
                _LiftBehavior.StartLowerLift();
            }
        }
    }
    
    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _ButtonMesh.transform.localPosition = _DefaultLocalPosition;
            _ButtonMesh.material = _DefaultButtonMaterial;
            _PlayerInTrigger = false;
            // Stops both sounds whichever direction this button drives.
            _LiftBehavior.StopLift();
        }
    }

    private void Update()
    {
        if (_PlayerInTrigger)
        {
            // The material is reassigned every frame while inside; it first changes on the Update
            // after entering.
            _ButtonMesh.material = _PressedButtonMaterial;
            if (_RaiseLift)
            {
                _LiftBehavior.RaiseLift();
            }
            else
            {
                _LiftBehavior.LowerLift();
            }
        }
    }
}
