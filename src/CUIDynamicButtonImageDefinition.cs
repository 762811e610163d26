/*
 * Asset holding one button icon per input device, choosing which to show from the Rewired player's
 * last active controller. GetSprite only ever returns _Keyboard or _Joystick; it does not read the
 * other sprite fields.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "pcDynamicButtonImage_", menuName = "PC/Dynamic Button Image", order = 1)]
public class CUIDynamicButtonImageDefinition : ScriptableObject
{
    public string _Name;

    public Sprite _Keyboard;
    public Sprite _Joystick;
    public Sprite _Switch;
    public Sprite _Xbox;
    public Sprite _PS4;
    public Sprite _PS5;

    public Sprite GetSprite()
    {
        // Keyboard is the fallback: with no player, no controller list, no last active controller
        // or an empty hardware name, the keyboard sprite is returned.
        bool bUseKeyboard = true;

        if (pcEngineObject.DefaultRewiredPlayer != null && pcEngineObject.DefaultRewiredPlayer.controllers != null)
        {
            var lastActiveController = pcEngineObject.DefaultRewiredPlayer.controllers.GetLastActiveController();
            if (lastActiveController != null)
            {
                if (!string.IsNullOrEmpty(lastActiveController.hardwareName))
                {
                    var strHardwareName = lastActiveController.hardwareName.ToLower();

                    // A hardware name containing keyboard or mouse counts as keyboard, and every
                    // other named device selects _Joystick.
                    if (strHardwareName.IndexOf("keyboard", System.StringComparison.OrdinalIgnoreCase) >= 0 ||
                       strHardwareName.IndexOf("mouse", System.StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        bUseKeyboard = true;
                    }
                    else
                    {
                        bUseKeyboard = false;
                    }
                }
            }
        }

        if (!bUseKeyboard)
        {
            return _Joystick;
        }

        return _Keyboard;
    }
}
