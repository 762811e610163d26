/*
 * Toggles a note object on each interaction and plays a sound. The note is hidden again once the
 * interacting object is farther than _HideRadius from this one, as measured by K.Math.DistanceXZ.
 */
using UnityEngine;

public class pcInteractable_Action_ShowInworldNote_Old : pcInteractable_Action_Base
{
    public GameObject _NoteObject;
    public float _HideRadius = 3.0f;

    private GameObject _ActivatingObject;
    public PC.CAudioClipList _ShowSFX;

    public void Start()
    {
        _NoteObject.gameObject.SetActive(false);
    }

    private void Update()
    {
        // A note turned off by a second interaction is skipped here, even though the activator is
        // still recorded.
        if (_ActivatingObject && _NoteObject.activeSelf)
        {
            float dist = K.Math.DistanceXZ(_ActivatingObject.transform.position, transform.position);
            if (dist > _HideRadius)
            {
                _NoteObject.SetActive(false);
                _ActivatingObject = null;
            }
        }
    }

    public override void InteractStart(GameObject inObject)
    {
        _ActivatingObject = inObject;
        _NoteObject.gameObject.SetActive(!_NoteObject.gameObject.activeSelf);
        
        _ShowSFX.Play();
    }
}
