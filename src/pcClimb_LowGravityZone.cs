/*
 * Eases the one Character's vertical gravity toward a low value while a Player-tagged collider is
 * inside this trigger, and back to the gravity read at Start once it leaves.
 */
using UnityEngine;
using ECM2;

public class pcClimb_LowGravityZone : MonoBehaviour
{
    float _LowGravity = -4f;
    float _NormalGravity = -9.81f;
    float _TargetGravity;
    float _CurrentGravity;

    Character _Character;


    void Start()
    {
        _Character = FindObjectOfType<Character>();
        _NormalGravity = _Character.gravity.y;
        _TargetGravity = _NormalGravity;
        _CurrentGravity = _NormalGravity;
    }

    void Update()
    {
        // Steps from the Character's live gravity rather than _CurrentGravity, at 5 units per
        // second; e.g. going from -9.81 to -4 takes about 1.16 seconds.
        _CurrentGravity = Mathf.MoveTowards(_Character.gravity.y, _TargetGravity, Time.deltaTime * 5f);
        _Character.gravity = new Vector3(_Character.gravity.x, _CurrentGravity, _Character.gravity.z);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _TargetGravity = _LowGravity;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            _TargetGravity = _NormalGravity;
        }
    }
}
