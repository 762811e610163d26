/*
 * Singleton that tracks whether the player last used keyboard/mouse or a controller, and returns
 * the matching icon from a named list of per-device sprites. Update re-evaluates the mode every
 * frame from the Rewired player's last active controller. GetSpriteForButton then looks buttons up
 * by name using that mode. Update itself only ever sets Keyboard or GenericJoystick.
 */
using System.Collections.Generic;
using UnityEngine;
using K;

public class pcUIDynamicButtonImageLibrary : MonoBehaviour 
{
    public enum EInputMode
    {
        Keyboard,
        Xbox,
        Switch,
        PS4,
        GenericJoystick
    }

    [System.Serializable]
    public class CButton
    {
        public string _Name;
        public Sprite _Keyboard;
        public Sprite _Joystick;
        public Sprite _Switch;
        public Sprite _Xbox;
        public Sprite _PS4;
    }
    public List<CButton> _Buttons = new List<CButton>();

    /// <summary>
    /// Starts as GenericJoystick and keeps its last value on frames with no active controller.
    /// </summary>
    protected EInputMode _InputMode = EInputMode.GenericJoystick;

    protected static pcUIDynamicButtonImageLibrary sInstance;

    void Start() 
    {
    }

    public EInputMode InputMode 
    {
        get 
        {
            return _InputMode;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(   pcEngineObject.DefaultRewiredPlayer.controllers != null
           && pcEngineObject.DefaultRewiredPlayer.controllers.GetLastActiveController() != null )
        {

            var strHardwareName = pcEngineObject.DefaultRewiredPlayer.controllers.GetLastActiveController().hardwareName.ToLower();

            // A hardware name containing keyboard or mouse means keyboard, and every other device
            // counts as a generic joystick.
            if(strHardwareName.IndexOf("keyboard", System.StringComparison.OrdinalIgnoreCase) >= 0
            || strHardwareName.IndexOf("mouse", System.StringComparison.OrdinalIgnoreCase)    >= 0 )
            {
                _InputMode = EInputMode.Keyboard;
            }
            else
            {
                _InputMode = EInputMode.GenericJoystick;
            }
        }
    }

    public Sprite GetSpriteForButton(string inButtonName)
    {
        inButtonName = inButtonName.Trim().ToLower();
        foreach (CButton b in _Buttons)
        {
            // Names are compared trimmed and lower-cased on both sides, and the first matching
            // entry wins when names repeat.
            if (b._Name.Trim().ToLower() == inButtonName)
            {
                {
                    switch (_InputMode)
                    {
                        case EInputMode.Keyboard: return b._Keyboard;
                        // GenericJoystick, and any value without its own case, returns the
                        // joystick sprite.
                        case EInputMode.GenericJoystick:
                        default: return b._Joystick;
                        case EInputMode.Xbox: return b._Xbox;
                        case EInputMode.Switch: return b._Switch;
                        case EInputMode.PS4: return b._PS4;
                    }
                }
            }
        }
        Debug.LogError("pcUIDynamicButtonImageLibrary: Failed to find button " + inButtonName);
        return null;
    }





    public static pcUIDynamicButtonImageLibrary Instance
    {
        get
        {
            // There is no scene search, so this is null until Awake runs and after the instance is
            // destroyed.
            return sInstance;
        }
    }

    private void Awake()
    {
        // Any later instance destroys its object at once, keeping the first library.
        if (sInstance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }
        else
        {
            sInstance = this;
        }
        Debug.Log("pcUIDynamicButtonImageLibrary Created");
    }

    private void OnDestroy()
    {
        Debug.Log("pcUIDynamicButtonImageLibrary Destroying");

        if (sInstance == this)
        {
            sInstance = null;
        }
    }

    public static bool IsUsingKeybaord
    {
        get
        {
            // False when no library exists.
            return (sInstance && sInstance.InputMode == EInputMode.Keyboard);
        }
    }
}
