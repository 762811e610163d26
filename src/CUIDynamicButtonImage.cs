/*
 * Keeps a UI Image and/or SpriteRenderer on this object or its children showing the sprite that a
 * CUIDynamicButtonImageDefinition picks for the current input device. It re-reads the sprite every
 * frame, so the icon follows controller changes. When _MakeBlackOnSwitch is set and the platform
 * is Nintendo Switch, both targets are also tinted black; otherwise their color is left as it is.
 */
using K;
using UnityEngine;
using UnityEngine.UI;

public class CUIDynamicButtonImage : MonoBehaviour
{
    public CUIDynamicButtonImageDefinition _Defintion;

    protected Image _myImage;
    private SpriteRenderer _myImageSR;
    public bool _MakeBlackOnSwitch;

    public void Start()
    {
        // Either lookup may come back empty, and Update only writes to the targets that were
        // found.
        _myImage = K.Unity.GetThisOrChildComponentRecursive<Image>(gameObject, null);

        _myImageSR = K.Unity.GetThisOrChildComponentRecursive<SpriteRenderer>(gameObject, null);
        
    }

    void Update()
    {
        bool black = false;
        if( _MakeBlackOnSwitch && pcEngineObject.GetPlatform() == pcEngineObject.EPlatform.NintendoSwitch)
        {
            black = true;
        }

        if ( _Defintion != null)
        {
            Sprite spr = _Defintion.GetSprite();
            if (_myImage)
            {
                _myImage.sprite = spr;
                if( black)
                {
                    _myImage.color = Color.black;
                }
            }
            if(_myImageSR)
            {
                _myImageSR.sprite = spr;
                if (black)
                {
                    _myImageSR.color = Color.black;
                }
            }
        }
        else
        {
            Debug.LogError("CUIDynamicButtonImage has NULL definition: " + K.Unity.GetHierarchicalName(gameObject));
            // Disabling the component stops Update, so a missing definition is logged once rather
            // than every frame.
            enabled = false;
        }
    }
}
