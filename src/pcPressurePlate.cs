/*
 * Drives a floor plate that a heavy object with the same _KeyValue can press. Trigger entry stores
 * that object, and Update pulls it toward the plate centre. Once it is close enough on the
 * horizontal plane, the plate is pressed; trigger exit releases it. A press lowers the button
 * mesh, plays a sound and activates _ObjectsToActivate, and a release reverses the mesh and
 * objects and drops the stored object. _Pressed is public and is what pcPressurePlateManager
 * polls.
 */
using UnityEngine;

public class pcPressurePlate : MonoBehaviour
{
    private void Awake()
    {
        // Linked objects start hidden so that they only appear on a press.
        for(int iPlaneIndex = 0; iPlaneIndex < _ObjectsToActivate.Length; iPlaneIndex++)
        {
            _ObjectsToActivate[iPlaneIndex].SetActive(false);
        }
    }

    private void Update()
    {
        if(_HeavyObject != null)
        {
            CheckXZDistanceBetweenHeavyObject();
        }
    }

    private void CheckXZDistanceBetweenHeavyObject()
    {
        Vector3 txzDistance = _HeavyObject.transform.position - transform.position;
        txzDistance.y = 0.0f;
        // The reversed offset pulls the object toward the plate centre with an acceleration equal
        // to its horizontal distance, e.g. 0.5 units away gives 0.5 units/s².
        Vector3 txzDistance2 = transform.position - _HeavyObject.transform.position;
        txzDistance2.y = 0.0f;
        float txzHeavyObjectDistanceMag = txzDistance.magnitude;
        _HeavyObjectRB.AddForce(txzDistance2, ForceMode.Acceleration);

        if (txzHeavyObjectDistanceMag < _MinimumDistanceToActivate)
        {
            // The guard makes the press fire once; the plate stays pressed until the object leaves
            // the trigger.
            if(_Pressed == false)
            {
                SuccessfulPress();
            }
        }
    }

    private void SuccessfulPress()
    {
        _PressSFX.Play();
        _Pressed = true;
        UpdatePosition();
        ToggleObjects(true);
    }

    private void RemovePress()
    {
        _Pressed = false;
        UpdatePosition();
        ToggleObjects(false);
        // Clearing the object stops Update from pulling it until a matching object enters again.
        _HeavyObject = null;
    }

    private void OnTriggerEnter(Collider other)
    {
        pcSuckable_HeavyObject tHeavyObject = other.GetComponent<pcSuckable_HeavyObject>();

        if(tHeavyObject != null)
        {
            if(_KeyValue == tHeavyObject._KeyValue)
            {
                _HeavyObject = tHeavyObject;
                _HeavyObjectRB = tHeavyObject.GetComponent<Rigidbody>();
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        pcSuckable_HeavyObject tHeavyObject = other.GetComponent<pcSuckable_HeavyObject>();

        if (tHeavyObject != null)
        {
            if (_KeyValue == tHeavyObject._KeyValue)
            {
                RemovePress();
            }

        }
    }

    private void UpdatePosition()
    {
        if(_Pressed == true)
        {
            // _PressedHeight is negative by default, so the mesh sinks below its rest position.
            _ButtonMesh.localPosition = new Vector3(0, _PressedHeight, 0);
        }
        else
        {
            _ButtonMesh.localPosition = Vector3.zero;
        }
    }

    private void ToggleObjects(bool isActive_)
    {
        for(int iPlaneIndex = 0; iPlaneIndex < _ObjectsToActivate.Length; iPlaneIndex++)
        {
            _ObjectsToActivate[iPlaneIndex].SetActive(isActive_);
        }
    }

    public Transform _ButtonMesh;
    public float _PressedHeight = -0.1f;
    public bool _Pressed = false;
    public float _MinimumDistanceToActivate = 0.7f;
    public int _KeyValue = 1;
    public float _SuctionDistance = 1.1f;
    public float _SuctionForce = 10.0f;

    public GameObject[] _ObjectsToActivate;

    private pcSuckable_HeavyObject _HeavyObject;
    private Rigidbody _HeavyObjectRB;

    public PC.CAudioClipList _PressSFX;
}
