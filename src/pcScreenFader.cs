using UnityEngine;

/// <summary>
/// Full-screen fade between scenes: fades to black, then loads the next scene through pcSceneLoader, and
/// fades back in from black when asked. Fades run in unscaled time so they also work while paused.
/// </summary>
public class pcScreenFader : MonoBehaviour
{
	private enum EFadeState
	{
		None,
		FadingOut,
		FadingIn
	}

	#region Members
	/// <summary>
	/// The full-screen black overlay; its alpha is the fade amount.
	/// </summary>
	public CanvasGroup _FadeCanvasGroup;
	public float _FadeDuration = 0.5f;

	private static pcScreenFader sInstance;
	private EFadeState _FadeState = EFadeState.None;
	private float _Alpha = 0f;
	private string _NextSceneName;
	private bool _SkipLoader;
	#endregion

	public static pcScreenFader Instance
	{
		get { return sInstance; }
	}

	public bool IsFadingOutToNextScene
	{
		get { return _FadeState == EFadeState.FadingOut; }
	}

	void Awake()
	{
		if (sInstance != null && sInstance != this)
		{
			Destroy(gameObject);
			return;
		}
		sInstance = this;
		DontDestroyOnLoad(gameObject);
		ApplyAlpha();
	}

	void OnDestroy()
	{
		if (sInstance == this)
			sInstance = null;
	}

	/// <summary>
	/// Fades to black, then loads the scene. Ignored while already fading out to a scene.
	/// </summary>
	public void FadeOutAndChangeScene(string inSceneName, bool inSkipLoader = false)
	{
		if (IsFadingOutToNextScene)
			return;

		Debug.Log("pcScreenFader: Fading out to " + inSceneName);
		_NextSceneName = inSceneName;
		_SkipLoader = inSkipLoader;
		_FadeState = EFadeState.FadingOut;
	}

	public void FadeFromBlack()
	{
		_Alpha = 1f;
		_FadeState = EFadeState.FadingIn;
		ApplyAlpha();
	}

	void Update()
	{
		if (_FadeState == EFadeState.None)
			return;

		float lStep = _FadeDuration > 0f ? Time.unscaledDeltaTime / _FadeDuration : 1f;
		if (_FadeState == EFadeState.FadingIn)
		{
			_Alpha = Mathf.Max(0f, _Alpha - lStep);
			if (_Alpha <= 0f)
				_FadeState = EFadeState.None;
			ApplyAlpha();
			return;
		}

		_Alpha = Mathf.Min(1f, _Alpha + lStep);
		ApplyAlpha();
		if (_Alpha < 1f)
			return;

		// Stays black until the next scene asks to fade in from black.
		_FadeState = EFadeState.None;
		if (_SkipLoader)
			pcSceneLoader.LoadScene_SkipLoader(_NextSceneName);
		else
			pcSceneLoader.LoadScene(_NextSceneName);
	}

	private void ApplyAlpha()
	{
		if (_FadeCanvasGroup)
		{
			_FadeCanvasGroup.alpha = _Alpha;
			_FadeCanvasGroup.blocksRaycasts = _Alpha > 0f;
		}
	}
}
