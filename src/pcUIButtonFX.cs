using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PC;

/// <summary>
/// (Currently) a simple UI Button FX script,
/// you can tweak the behaviors inside the script.
/// 
/// This script is for arbitrary use with UI objects, you can edit it or make a child class for more
/// specific behaviors with standard UI objects like sliders and videos. 
/// </summary>
public class pcUIButtonFX : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Vector3 _BaseScale = Vector3.one;
    private float _CurrentScaleMul = 1f;
    public bool _Grow = true;
    public float _GrowScale = 1.2f;
    public float _GrowTime = 0.25f;

    public bool _PlaySelectSFX = true;

    public bool _PlayClickSFX = true;

    private bool _IsMouseOver = false;

    public CAudioClipList _OnSelectSFX;
    public CAudioClipList _OnClickSFX;

    private float _SfxCoolDown = 0f;
    private float _LastPlaySFX = 0f;

    public bool IsSelected { get; private set; }

    private bool _LastWasSelected = false;

    private void Start()
    {
        // The scale is captured in Start, so any later scale set by layout is overwritten by the
        // grow effect.
        _BaseScale = transform.localScale;

        //Optionally add a sound via script for buttons. You can also do this by code as well, but for easier usage and standardization.
        if (_PlayClickSFX && _OnClickSFX != null && _OnClickSFX._Clips.Length > 0)
        {
            Button buttonRef = GetComponent<Button>();
            if (buttonRef)
            {
                buttonRef.onClick.AddListener(() => { OnClick(); });
            }

            Slider sliderRef = GetComponent<Slider>();
            if (sliderRef)
            {
                // Sliders fire on every value change while dragging, so a 0.25 second cooldown
                // keeps the click sound from repeating each frame.
                _SfxCoolDown = 0.25f;
                sliderRef.onValueChanged.AddListener((float v) => { OnClick(); });
            }

            Toggle toggleRef = GetComponent<Toggle>();
            if (toggleRef)
            {
                toggleRef.onValueChanged.AddListener((bool v) => { OnClick(); });
            }
        }
    }

    private void OnClick()
    {
        if (_PlayClickSFX && Time.time - _LastPlaySFX > _SfxCoolDown)
        {
            _LastPlaySFX = Time.time;
            _OnClickSFX.Play();
        }
    }

    private void Update()
    {
        if (EventSystem.current)
        {
            // Keyboard or gamepad selection and mouse hover both count as selected, so the two
            // input styles share one highlight.
            IsSelected = (EventSystem.current.currentSelectedGameObject == this.gameObject || _IsMouseOver);
        }
        else
        {
            IsSelected = false;
        }

        // The select sound plays only on the frame the state turns on, not while it stays
        // selected.
        if (_LastWasSelected != IsSelected)
        {
            _LastWasSelected = IsSelected;
            if (IsSelected)
            {
                if (_PlaySelectSFX && Time.time - _LastPlaySFX > _SfxCoolDown)
                {
                    _LastPlaySFX = Time.time;
                    _OnSelectSFX.Play();
                }
            }
        }


        if (_Grow)
        {
            // Unscaled time keeps the grow effect running while the game is paused with timeScale
            // at zero; with a 0.25 grow time at 60 fps each frame closes about 7% of the gap.
            _CurrentScaleMul = Mathf.Lerp(_CurrentScaleMul, (IsSelected ? _GrowScale : 1f), Time.unscaledDeltaTime / _GrowTime);
            transform.localScale = _BaseScale * _CurrentScaleMul;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hovering also moves the EventSystem selection, so keyboard navigation continues from the
        // hovered item.
        EventSystem.current.SetSelectedGameObject(this.gameObject);
        _IsMouseOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _IsMouseOver = false;
    }
}
