using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// This script is used to attach to a finger pointing at up that will aim 
/// towards any selected menu items. This is updated in the update function and 
/// is easy to use as long as its correctly placed. 
/// 
/// Please note that you will need to update this and tweak it if your background is
/// not completely black. This was designed for an all black background. 
/// </summary>
public class pcUI_FingerPointer : MonoBehaviour
{
    private Image _myImage;

    public Vector2 _Offset = new Vector2(0f, 15f);

    private Vector3 _myImageScale;

    private GameObject _CurrentSelected;

    private RectTransform _CurrentSelectedRT;

    public bool _Breathe = true;

    public float _BreatheSpeed = 0.25f;

    public float _BreatheMag = 1.1f;

    //For testing only really.
    public int _SkipFirstUpdates = 0;

    private void Start()
    {
        _myImage = GetComponent<Image>();

        _myImageScale = _myImage.rectTransform.localScale;
        // The pointer starts hidden and appears only once a selected element with a RectTransform
        // is found.
        _myImage.enabled = false;
    }

    private void Update()
    {

        //This is really just to address a fringe bug where the finger pointer is a one off from the UI element. 
        if(_SkipFirstUpdates > 0)
        {
            _SkipFirstUpdates -= 1;
            return;
        }

        // The lookup repeats every frame and the targets are refreshed only when the selection
        // changes.
        var selected = EventSystem.current.currentSelectedGameObject;

        if (selected != _CurrentSelected)
        {
            _CurrentSelected = selected;

            if (_CurrentSelected == null)
            {
                _myImage.enabled = false;
                _CurrentSelectedRT = null;
            } 
            else
            {
                _CurrentSelectedRT = _CurrentSelected.GetComponent<RectTransform>();

                var slider = _CurrentSelected.GetComponent<Slider>();
                // On a slider the finger follows the handle, so it tracks the current value
                // instead of the whole slider.
                if (slider && slider.handleRect)
                    _CurrentSelectedRT = slider.handleRect;

                if (_CurrentSelectedRT)
                    _myImage.enabled = true;
                else
                    _myImage.enabled = false;
            }
        }

        if (_myImage.enabled)
        {
            // Position is applied every frame so the finger keeps up with elements that move or
            // scale, such as buttons that grow.
            if(_CurrentSelectedRT)
                _myImage.rectTransform.position = _CurrentSelectedRT.position 
                    + new Vector3(_Offset.x, _Offset.y, 0f);

            if(_Breathe)
            {
                // The sine is remapped from -1..1 to 0..1; at the default speed of 0.25 one full
                // breath takes 8 seconds.
                float percent = (Mathf.Sin(Time.time * Mathf.PI * _BreatheSpeed) + 1f) / 2f; 

                _myImage.rectTransform.localScale = _myImageScale * Mathf.Lerp(1f, _BreatheMag, percent);
            }
        }
    }
}
