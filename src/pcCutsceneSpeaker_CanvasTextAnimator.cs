/*
 * Shows a cutscene speaker's dialogue in a canvas group that fades in and out, typing each line
 * through the Febucci text animator or, when the localizer reports Arabic, writing it straight
 * into the TextMeshPro text and reshaping it. Awake hides the group, picks the text mode and
 * applies optional bold, mirror, right-to-left and right-align settings to the TMP_Text components
 * it finds under the group. FadeIn, FadeOut and SayLine only change _FadeState; Update then moves
 * the group's alpha each frame and switches its object on or off. When a line is done,
 * OnTextShowed raises _OnLineFinishedShowing with this speaker.
 */
using UnityEngine;
using TMPro;

// Use this for letterboxing!
public class pcCutsceneSpeaker_CanvasTextAnimator : pcCutsceneSpeaker_Base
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
    public UnityEngine.UI.Image _imgPortrait;

    // Internals
    [System.Serializable]
    public enum EFadeState
    {
        Hidden,
        FadeIn,
        Showing,
        FadeOut
    }

    /// <summary>
    /// Starts as Hidden, the enum's first value, so the first FadeIn or SayLine begins from alpha
    /// 0.
    /// </summary>
    protected EFadeState _FadeState;

    // Arabic Check
    bool _IsArabic = false;

    // Init
    private void Awake()
    {
        // Hide
        _myCanvasGroup.alpha = 0.0f;
        // Update's FadeIn branch reactivates this object, so it stays off until a fade starts.
        _myCanvasGroup.gameObject.SetActive(false);

        // If Arabic, then disable animator if its on
        if (pcLocalizer.Instance && pcLocalizer.Instance.IsArabic())
        {
            _UseAnimator = false;
            _IsArabic = true;
        }

        // Direct mode and ClearLine write to this TextMeshProUGUI on the animator's object rather
        // than going through the animator.
        _myText = _myTextAnimator.GetComponent<TextMeshProUGUI>();

        if (_UseAnimator)
        {
            _myTextAnimator.StopShowingText();
            // Makes the base line-finished callback fire when the typewriter reaches the end of a
            // line.
            _myTextAnimator.onTextShowed.AddListener(OnTextShowed);
        }
        else
        {
            // Disable Animator so it doesn't look ugly
            _myTextAnimator.GetComponent<Febucci.UI.TextAnimator>().enabled = false;
            _myTextAnimator.enabled = false;
        }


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
                    // Negating x mirrors the text; because this runs once in Awake, the scale
                    // flips only one time.
                    _Scale.x *= -1.0f;
                    _TMPs[i].transform.localScale = _Scale;
                }

                if (_isRTLLanguage)
                    _TMPs[i].isRightToLeftText = true;

                // Right alignment is set only inside this loop, which runs only when bold, mirror
                // or right-to-left is on.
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
        _myCanvasGroup.alpha = 0.0f;
        _myCanvasGroup.gameObject.SetActive(false);
    }

    public override void SetPortrait(Sprite inSprite)
    {
        if (_imgPortrait)
            _imgPortrait.sprite = inSprite;
    }


    // Call all time
    public override void SayLine(string inText)
    {
        // Ensure faded in
        if (_FadeState != EFadeState.FadeIn && _FadeState != EFadeState.Showing)
            _FadeState = EFadeState.FadeIn;

        if (_UseAnimator)
        {
            // ShowText starts the typewriter; the listener added in Awake reports the end of the
            // line.
            _myTextAnimator.ShowText(inText);
        }
        else
        {
            _myText.text = inText;

            if (_IsArabic)
                pcTextPreparer.AdjustArabicMultilineText(_myText, true);

            // Invoke looks the method up by name, so renaming OnTextShowed breaks this; it reports
            // the line done 0.2 seconds later.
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
            _myText.text = "";

            // Animator calls are skipped while the group is inactive, leaving only the cleared
            // text.
            if (_myCanvasGroup.gameObject.activeSelf)
            {
                _myTextAnimator.StopShowingText();
                _myTextAnimator.ShowText("");
            }
        }
        else
        {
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
            if (!_myCanvasGroup.gameObject.activeSelf)
                _myCanvasGroup.gameObject.SetActive(true);

            // Alpha rises by deltaTime / _FadeTime and is capped at 1: with _FadeTime 1 and 0.02 s
            // frames it gains 0.02 per frame and is full after 50 frames, while the state stays
            // FadeIn.
            _myCanvasGroup.alpha = Mathf.Min(1.0f, _myCanvasGroup.alpha + Time.deltaTime / _FadeTime);
        }
        else if (_FadeState == EFadeState.FadeOut)
        {
            _myCanvasGroup.alpha = Mathf.Min(1.0f, _myCanvasGroup.alpha - Time.deltaTime / _FadeTime);
            // The object is turned off once alpha reaches 0; _FadeState is left as FadeOut.
            if (_myCanvasGroup.alpha <= 0.0f)
                _myCanvasGroup.gameObject.SetActive(false);
        }
        else if (_FadeState == EFadeState.Hidden && _myCanvasGroup.alpha != 0.0f)
        {
            _myCanvasGroup.alpha = 0.0f;
        }
        else if (_FadeState == EFadeState.Showing && _myCanvasGroup.alpha != 1.0f)
        {
            // Should not happen...
            if (!_myCanvasGroup.gameObject.activeSelf)
                _myCanvasGroup.gameObject.SetActive(true);

            _myCanvasGroup.alpha = 1.0f;
        }
    }
}
