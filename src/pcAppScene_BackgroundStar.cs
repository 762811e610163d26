/*
 * Scrolls a UI star to the right across its parent canvas, wrapping it back to the left edge, and
 * pulses its scale. Speed, twinkle rate, phase and size are randomised once in Start, so stars
 * placed with the same settings still differ.
 */
using System;
using PC;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class pcAppScene_BackgroundStar : MonoBehaviour
{
    public float _Speed = 5f;
    public float _TwinkleSpeed = 4f;

    private RectTransform _myRT;
    private Canvas _myCanvas;

    private float _CanvasWidth = 1920f;

    private float _Twinkle = 1f;
    private float _TwinkleOffset = 1f;
    private Vector3 _BaseScale;

    // Start is called before the first frame update
    void Start()
    {
        _myRT = GetComponent<RectTransform>();
        _myCanvas = GetComponentInParent<Canvas>();
        // The canvas width is read only once, so a later resize does not move the wrap point.
        _CanvasWidth = _myCanvas.GetComponent<RectTransform>().rect.width;

        // The star's size is its authored scale times 0.25 to 1. That result becomes the base
        // scale the twinkle works from.
        transform.localScale = transform.localScale * Random.Range(0.25f, 1f);

        _BaseScale = transform.localScale;

        _Speed *= Random.Range(0.9f, 1.1f);
        _TwinkleSpeed *= Random.Range(0.8f, 1.2f);

        _TwinkleOffset = Random.Range(0f, 2f);
    }

    // Update is called once per frame
    void Update()
    {
        _myRT.anchoredPosition = new Vector3(
            _myRT.anchoredPosition.x + Time.deltaTime * _Speed,
            _myRT.anchoredPosition.y);

        // The 50-unit margin lets the star leave the screen fully before it reappears 50 units
        // left of the edge, at the same height.
        if (_myRT.anchoredPosition.x > _CanvasWidth + 50)
        {
            _myRT.anchoredPosition =
                new Vector3(-50, _myRT.anchoredPosition.y);
        }

        // This maps the sine wave to the range 0 to 1. One cycle lasts 2 / _TwinkleSpeed seconds,
        // so a speed of 4 gives 0.5 s. The offset of 0 to 2 shifts the phase over one whole cycle.
        _Twinkle = (Mathf.Sin(Mathf.PI *
                              (Time.time * _TwinkleSpeed + _TwinkleOffset)) +
                    1) / 2f;

        // The star pulses between a third of its base size and its full base size.
        transform.localScale = _BaseScale * Mathf.Lerp(0.333f, 1, _Twinkle);
    }
}
