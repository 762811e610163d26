// Script that sets an UI component as the "Event System" selected (as if pressed/hover by mouse) on OnEnable.

using UnityEngine;
using UnityEngine.EventSystems;

public class CSelectUIObjectOnEnable : MonoBehaviour
{
    public GameObject _ToSelect;
    public bool _CallOnStartToo = false;

	void OnEnable()
	{
        // Selection needs both a target and an active EventSystem; otherwise an error is logged.
        if (_ToSelect != null && EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(_ToSelect);
        }
        else
        {
            Debug.LogError("CSelectUIObjectOnEnable has NULL object to select, or EventSystem is null, in: " + K.Unity.GetHierarchicalName(gameObject));
        }
	}

	void Start()
	{
        // Selects again in Start, after other objects' OnEnable may have changed the selection.
        if (_CallOnStartToo && _ToSelect != null && EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(_ToSelect);
        }
	}
}
