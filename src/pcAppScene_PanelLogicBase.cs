/*
 * Base for app panel scripts. Awake finds the pcAppScene_Panel on the same object and hides its
 * notification icon. While enabled, the script plays a sound each time the EventSystem selection
 * changes. Subclasses override the lifecycle methods and call the base versions.
 */
using PC;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class pcAppScene_PanelLogicBase : MonoBehaviour
{
    protected pcAppScene_Panel _myPanel;

    [Header("Juice")]
    public bool _PlaySFXOnSelectedObjectChange = true;
    public PC.CAudioClipList _SFXOnSelectedObjectChange;
    private GameObject _LastSelectedGameObject;

    protected virtual void Awake()
    {
        _myPanel = GetComponent<pcAppScene_Panel>();

        if (_myPanel._ButtonNotificationIcon)
        {
            _myPanel._ButtonNotificationIcon.gameObject.SetActive(false);
        }
    }

    protected virtual void OnEnable()
    {
        if (EventSystem.current)
        {
            // The selection at enable time is recorded so that the panel opening does not count as
            // a change and play a sound.
            _LastSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        }
    }

    protected virtual void Update()
    {
        if (_PlaySFXOnSelectedObjectChange)
        {
            GameObject currentSelected = EventSystem.current.currentSelectedGameObject;
            if (currentSelected != _LastSelectedGameObject)
            {
                _LastSelectedGameObject = currentSelected;

                // During the first second after a level loads, a change is still recorded but no
                // sound plays, so the initial selection stays silent.
                if (Time.timeSinceLevelLoad > 1f)
                {
                    _SFXOnSelectedObjectChange.Play();
                }
            }
        }
    }

    protected virtual void OnDisable()
    {

    }
    
    protected void SelectMyActivationButton()
    {
        EventSystem.current.SetSelectedGameObject(_myPanel._ActivationButton.gameObject);
    }
}
