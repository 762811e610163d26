/*
 * Shows the current player's user name in a text field and refreshes it whenever the display info
 * change event fires.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class pcMainMenu_Settings_UserUI : MonoBehaviour, IXboxOneUserDisplayInfoChangedChanged
{
    public TextMeshProUGUI _txtUserName;
    private string _txtXboxOneCurrentUserText;

    void Start()
    {
        pcEventSystem.Register<IXboxOneUserDisplayInfoChangedChanged>(this);

        if (_txtUserName)
        {
            // The label's design-time text is kept as a template; each refresh replaces every
            // "{0}" in it with the name, so the placeholder survives repeated updates.
            _txtXboxOneCurrentUserText = _txtUserName.text;
            RefreshCurrentXboxOneUserDisplay();
        }
    }

    void OnDestroy()
    {
        pcEventSystem.Unregister<IXboxOneUserDisplayInfoChangedChanged>(this);
    }

    protected void RefreshCurrentXboxOneUserDisplay()
    {
        string Username = pcEngineObject.Instance.GetPlayerUserName();

        _txtUserName.text = _txtXboxOneCurrentUserText.Replace("{0}", Username);
    }

    public void OnXboxOneUserDisplayInfoChangedChanged()
    {
        RefreshCurrentXboxOneUserDisplay();
    }

    public void OnSwitchUserButton()
    {
        Debug.LogError("Switch user not implemented on this platform!");
    }

}
