/*
 * Holds a panel's activation button, its notification icon and its requirement flags.
 * SelectFirstAvailableButton gives EventSystem focus to the first interactable child button in
 * hierarchy order, and does nothing if no such button exists.
 */
using PC;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class pcAppScene_Panel : MonoBehaviour
{
    public UnityEngine.UI.Button _ActivationButton;
    public GameObject _ButtonNotificationIcon;
    
    [Header("Reqs")]
    public bool _IsNewGamePlus = false;
    public bool _RequireUpdateA = false;
    
    public bool _ShouldSelectFirstAvailable = true;

    public void SelectFirstAvailableButton()
    {
        // By default only active buttons are returned, and that includes any button on this object
        // itself.
        Button[] btns = gameObject.GetComponentsInChildren<Button>();

        for (int i = 0; i < btns.Length; i++)
        {
            if (btns[i] && btns[i].interactable == true)
            {
                EventSystem.current.SetSelectedGameObject(btns[i].gameObject);
                return;
            }
        }
    }
}
