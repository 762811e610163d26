/*
 * Shows a speaker's dialogue in a speech bubble whose canvas group fades in and out, with the same
 * animator-or-direct text modes, Arabic handling, text settings and line-finished callback as the
 * canvas text speaker. It adds an optional depth-of-field backing mesh: Awake takes its material,
 * mirrors it when the bubble background is flipped on x and hides it, and Update copies the canvas
 * alpha into that material's color on every fade step. Unlike the canvas speaker, the bubble's
 * object stays active and only alpha hides it, and Update moves FadeOut on to Hidden when alpha
 * reaches 0.
 */
using UnityEngine;
using TMPro;

public class pcCutsceneSpeaker_SpeechBubble : pcCutsceneSpeaker_Base
{
    // Fields
    private bool _UseAnimator = true;
    [HeaderAttribute("Settings")]
    public float _FadeTime = 1.0f;
    public bool _FlipTextX = false;
    public bool _SetTextBold = false;

    // References
    [HeaderAttribute("Self Refs")]
    public CanvasGroup _myCanvasGroup;
    public Febucci.UI.TextAnimatorPlayer _myTextAnimator;
    TextMeshProUGUI _myText;

    /// <summary>
    /// Awake forces this false when no backing object is assigned, so the Update branches that test
    /// it can use _myDOFBacking without a null check.
    /// </summary>
    public bool _UseDOFBacking = false;
    public GameObject _myDOFBacking;
    /// <summary>
    /// Taken through Renderer.material, which gives this renderer its own material instance, so
    /// changing its alpha does not affect other objects sharing the asset.
    /// </summary>
    protected Material _myDOFBackingMaterial;

    [HeaderAttribute("Used for flipping DOFBacking")]
    public UnityEngine.UI.Image _BubbleBG;


    // Internals
    [System.Serializable]
    public enum EFadeState
    {
        Hidden,
        FadeIn,
        Showing,
        FadeOut
    }

    protected EFadeState _FadeState;

    // Arabic Check
    bool _IsArabic = false;

    // Init
    private void Awake()
    {
        // Hide
        _myCanvasGroup.alpha = 0.0f;

        // If Arabic, then disable animator if its on
        if (pcLocalizer.Instance && pcLocalizer.Instance.IsArabic())
        {
            _UseAnimator = false;
            _IsArabic = true;
        }

        _myText = _myTextAnimator.GetComponent<TextMeshProUGUI>();

        if (_UseAnimator)
        {
            _myTextAnimator.StopShowingText();
            _myTextAnimator.onTextShowed.AddListener(OnTextShowed);
        }
        else
        {
            // Disable Animator so it doesn't look ugly
            _myTextAnimator.GetComponent<Febucci.UI.TextAnimator>().enabled = false;
            _myTextAnimator.enabled = false;
        }

        if (_myDOFBacking)
        {
            _myDOFBackingMaterial = _myDOFBacking.GetComponent<MeshRenderer>().material;

            // A negative x scale on the bubble background means the bubble is mirrored, so the
            // backing is mirrored to match.
            if (_BubbleBG && _BubbleBG.transform.localScale.x < 0.0f)
            {
                Vector3 _FlipScl = _myDOFBacking.transform.localScale;
                _FlipScl.x *= -1.0f;
                _myDOFBacking.transform.localScale = _FlipScl;
            }

            // Stays hidden until Update's FadeIn branch turns it on.
            _myDOFBacking.gameObject.SetActive(false);
        }
        else
            _UseDOFBacking = false;


        // Check for tweaks
        bool _isRTLLanguage = pcFontSwapLibrary.sInstance && pcFontSwapLibrary.sInstance.IsCurrentLanguageRTL();
        bool _isRightAlign = pcFontSwapLibrary.sInstance && pcFontSwapLibrary.sInstance.IsCurrentLanguageRightAlign();

        if (_SetTextBold || _FlipTextX || _isRTLLanguage)
        {
            TMP_Text[] _TMPs = _myCanvasGroup.GetComponentsInChildren<TMP_Text>();
            for (int i = 0; i < _TMPs.Length; i++)
            {
                if (_SetTextBold)
                    _TMPs[i].fontStyle = FontStyles.Bold;

                if (_FlipTextX)
                {
                    Vector3 _Scale = _TMPs[i].transform.localScale;
                    _Scale.x *= -1.0f;
                    _TMPs[i].transform.localScale = _Scale;
                }

                if (_isRTLLanguage)
                    _TMPs[i].isRightToLeftText = true;

                if (_isRightAlign)
                    _TMPs[i].alignment = TextAlignmentOptions.TopRight;
            }
        }
    }

    // Start / End
    public override void FadeIn()
    {
        if (_FadeState == EFadeState.Showing)
            return;

        _FadeState = EFadeState.FadeIn;
    }
    public override void FadeOut()
    {
        if (_FadeState == EFadeState.Hidden)
            return;

        _FadeState = EFadeState.FadeOut;
    }

    public override void HideInstantly()
    {
        _FadeState = EFadeState.Hidden;
        // Only alpha is reset; the bubble's object stays active, and the backing is hidden when it
        // is in use.
        _myCanvasGroup.alpha = 0.0f;

        if (_myDOFBacking && _UseDOFBacking)
        {
            UpdateDOFBackingAlpha(_myCanvasGroup.alpha);
            _myDOFBacking.gameObject.SetActive(false);
        }
    }

    void UpdateDOFBackingAlpha(float inA)
    {
        // Keeps the material's RGB and replaces only alpha; with no material this does nothing.
        if (_myDOFBackingMaterial)
            _myDOFBackingMaterial.color = new Color(_myDOFBackingMaterial.color.r, _myDOFBackingMaterial.color.g, _myDOFBackingMaterial.color.b, inA);
    }

    public override void SayLine(string inText)
    {
        // Ensure faded in
        if (_FadeState != EFadeState.FadeIn && _FadeState != EFadeState.Showing)
            _FadeState = EFadeState.FadeIn;

        if (_UseAnimator)
        {
            _myTextAnimator.ShowText(inText);
        }
        else
        {
            if (_IsArabic)
            {
                _myText.text = inText;
                pcTextPreparer.AdjustArabicMultilineText(_myText, true);
            }
            else
            {
                _myText.text = inText;
            }

            // Invoke finds OnTextShowed by name, reporting the line done 0.2 seconds after the
            // text is set.
            Invoke("OnTextShowed", 0.2f);
        }
    }

    public override void ShowCurrentLineFully()
    {
        if (_UseAnimator)
            _myTextAnimator.SkipTypewriter();
    }

    // Clears current line
    public override void ClearLine()
    {
        if (_UseAnimator)
        {
            // Clears through the animator itself rather than the TMP text, unlike the canvas
            // speaker.
            _myTextAnimator.StopShowingText();
            _myTextAnimator.ShowText("");
        } else {
            _myText.text = "";
        }


    }

    public void StopShowingText()
    {
        if (_UseAnimator)
            _myTextAnimator.StopShowingText();
    }

    // End of line
    protected void OnTextShowed()
    {
        // Useful to bearer know dialogue is done
        if (_OnLineFinishedShowing != null)
            _OnLineFinishedShowing.Invoke(this);
    }

    private void Update()
    {
        if (_FadeState == EFadeState.FadeIn)
        {
            // Alpha grows by deltaTime / _FadeTime, capped at 1; with _FadeTime 0.5 and 0.02 s
            // frames it gains 0.04 per frame and is full after 25 frames.
            _myCanvasGroup.alpha = Mathf.Min(1.0f, _myCanvasGroup.alpha + Time.deltaTime / _FadeTime);

            // Moved this out so making this visual works even with no DOF backing
            UpdateDOFBackingAlpha(_myCanvasGroup.alpha);

            if (_UseDOFBacking)
            {
                if (!_myDOFBacking.gameObject.activeSelf)
                    _myDOFBacking.gameObject.SetActive(true);

                // The switch to Showing happens only here, so without a backing the state stays
                // FadeIn after alpha reaches 1.
                if (_myCanvasGroup.alpha >= 1.0f)
                    _FadeState = EFadeState.Showing;
            }
        }
        else if (_FadeState == EFadeState.FadeOut)
        {
            _myCanvasGroup.alpha = Mathf.Min(1.0f, _myCanvasGroup.alpha - Time.deltaTime / _FadeTime);

            UpdateDOFBackingAlpha(_myCanvasGroup.alpha);

            if (_myCanvasGroup.alpha <= 0.0f)
            {
                // Reaching alpha 0 ends the fade, so a later FadeOut call returns early until
                // FadeIn or SayLine changes the state.
                _FadeState = EFadeState.Hidden;
                if (_UseDOFBacking)
                    _myDOFBacking.gameObject.SetActive(false);
            }
        }
        else if (_FadeState == EFadeState.Hidden && _myCanvasGroup.alpha != 0.0f)
        {
            // Forces alpha and the backing to match the Hidden state if alpha has drifted.
            _myCanvasGroup.alpha = 0.0f;
            UpdateDOFBackingAlpha(_myCanvasGroup.alpha);

            if (_UseDOFBacking)
                _myDOFBacking.gameObject.SetActive(false);
        }
        else if (_FadeState == EFadeState.Showing && _myCanvasGroup.alpha != 1.0f)
        {
            // Should not happen...
            _myCanvasGroup.alpha = 1.0f;
            UpdateDOFBackingAlpha(_myCanvasGroup.alpha);

            // The backing is reactivated here in case Showing was reached while it was inactive.
            if (_UseDOFBacking && !_myDOFBacking.gameObject.activeSelf)
                _myDOFBacking.gameObject.SetActive(true);
        }
    }
}
