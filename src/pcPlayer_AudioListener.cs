/*
 * Puts the scene's AudioListener either on a child "Ears" object whose facing follows the main
 * camera, or directly on the player. If the component starts disabled, no listener is created at
 * all.
 */
using UnityEngine;

public class pcPlayer_AudioListener : MonoBehaviour
{
    public bool _IsCameraDependent = true;

    private GameObject _CameraDependentEarsGO;

    private void Awake()
    {
        if (!this.enabled)
            return;

        if (_IsCameraDependent)
        {
            //Make the hand... the ear.
            _CameraDependentEarsGO = new GameObject("Ears");
            _CameraDependentEarsGO.transform.SetParent(transform);
            _CameraDependentEarsGO.transform.localPosition = Vector3.zero;
            _CameraDependentEarsGO.transform.localRotation = Quaternion.identity;
            _CameraDependentEarsGO.AddComponent<AudioListener>();
        }
        else
        {
            //What, I am the player now?!
            gameObject.AddComponent<AudioListener>();
            // With the listener on the player there is nothing to steer, so Update is turned off.
            this.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Only the rotation follows the camera; the ears keep the player's position.
        if (Camera.main && _CameraDependentEarsGO)
        {
            _CameraDependentEarsGO.transform.forward = Camera.main.transform.forward;
        }
    }
}
