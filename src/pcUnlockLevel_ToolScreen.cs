using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Shows a canvas after _ShowDelay, scales it up, holds, scales down, then hides itself and
/// restores the HUD.
/// </summary>
public class pcUnlockLevel_ToolScreen : MonoBehaviour
{
    private pcLevelHUD_CU _HUD;
    
    public float _ShowDelay = 2.0f;
    private float _ShowTimer = -1.0f; // Timer for the animation stages. 
    /// <summary>
    /// Stages: 0 scale up, 1 hold, 2 scale down, -1 idle. Update only advances while the canvas is
    /// active.
    /// </summary>
    private int _Stage = -1;        // What animation stage are we in. -1 means not animating (we're finished)
    public float _ScaleUpDuration = 0.5f;
    public float _HoldDuration = 4.0f;
    public float _ScaleDownDuration = 0.25f;

    public Canvas _Canvas;
    public RectTransform _PreviewContainer; // Transform of this thing scales up and down over time.
    public CanvasGroup _PreviewBackground;
    public float _PreviewBackgroundMaxAlpha = 0.5f;
    public bool _HideHUD = true;
    
    [Header("Callbacks")]
    public UnityEvent _OnShowEvent = new UnityEvent();
    public UnityEvent _OnHideEvent = new UnityEvent();
    public PC.CAudioClipList _FanfareSFX;

    private void Awake()
    {
        _Canvas.gameObject.SetActive(false);
        if(_PreviewBackground)
            _PreviewBackground.alpha = 0.0f;

        _HUD = FindObjectOfType<pcLevelHUD_CU>();
    }

    // Called by anything that wants to show the notification.
    public void Show()
    {
        // The HUD is hidden at once while the canvas appears only after _ShowDelay, so there is a
        // gap with neither shown.
        Invoke("ShowReal", _ShowDelay);
        if (_HUD && _HideHUD)
            _HUD.gameObject.SetActive(false);
    }
    
    // Called after a short delay.
    void ShowReal()
    {
        if (_PreviewBackground)
            _PreviewBackground.alpha = 0.0f;
        
        _Canvas.gameObject.SetActive(true);
        _ShowTimer = 0.0f;
        _Stage = 0; // First stage is the scale up animation.

        if (_FanfareSFX != null)
            _FanfareSFX.Play();

        _OnShowEvent.Invoke();
    }

    // Stop showing and reset.
    public void Hide()
    {
        _Canvas.gameObject.SetActive(false);
        _Stage = -1;
        _ShowTimer = 0.0f;
        _OnHideEvent.Invoke();

        if (_HUD && _HideHUD)
            _HUD.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (_Canvas.gameObject.activeSelf) // Is the notification being shown?
        {
            _ShowTimer += Time.deltaTime; // Increment timer.

            if (_Stage == 0)
            {
                // Scale Up. 
                float scaleUpLerp = (_ShowTimer / _ScaleUpDuration);
                // Lerp clamps the factor, so the scale cannot pass 1 even if the timer overshoots
                // the duration on the last frame.
                float scaleUpCali = Mathf.Lerp(0.0f, 1.0f, scaleUpLerp); // Lerp the scale from 0 to 1.

                _PreviewContainer.localScale = Vector3.one * scaleUpCali; // Set the new scale on the parent transform.

                // Fade in the background.
                if (_PreviewBackground)
                    _PreviewBackground.alpha = Mathf.Lerp(0, _PreviewBackgroundMaxAlpha, scaleUpLerp);

                // The timer resets to zero instead of carrying the overshoot, so each stage can
                // run up to a frame longer than its duration.
                if (_ShowTimer >= _ScaleUpDuration) // Is it time to advance to the next stage i.e. wait there for a bit?
                {
                    _Stage = 1;
                    _ShowTimer = 0.0f;
                }
            }
            else if (_Stage == 1) // Hold the scaled UI.
            {
                if (_ShowTimer >= _HoldDuration) // Is it time to advance to the next stage i.e. scale down?
                {
                    _Stage = 2;
                    _ShowTimer = 0.0f;
                }
            }
            else if (_Stage == 2) // Scale down.
            {
                float scaleDownLerp = (_ShowTimer / _ScaleDownDuration);
                // Scale ends at 0.01 rather than 0, but Hide deactivates the canvas right after
                // the last step.
                float scaleDownCali = Mathf.Lerp(1.0f, 0.01f, scaleDownLerp); // Lerp the scale from 1 down to 0.01.

                _PreviewContainer.localScale = Vector3.one * scaleDownCali; // Set the new scale on the parent transform.

                // Fade out the background.
                if (_PreviewBackground)
                    _PreviewBackground.alpha = Mathf.Lerp(_PreviewBackgroundMaxAlpha, 0, scaleDownLerp);

                if (_ShowTimer >= _ScaleDownDuration) // Is the scale down finished?
                {
                    _Stage = -1; // We're finished.
                    _ShowTimer = 0.0f;
                    // Hide also fires _OnHideEvent and re-enables the HUD when _HideHUD is set.
                    Hide();
                }
            }
        }
    }
}
