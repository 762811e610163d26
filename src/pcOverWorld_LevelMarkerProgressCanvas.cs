/*
 * Displays a level marker's title and a row of star icons on a canvas that grows in and shrinks
 * out. It reads the pcOverWorld_LevelMarker on the same GameObject and fills the title and stars
 * once on the first Update, after every Awake has run and the marker has loaded its saved data. On
 * each frame after that it moves a 0..1 show amount that scales the transform.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using PC;

public class pcOverWorld_LevelMarkerProgressCanvas : MonoBehaviour
{
	public TextMeshProUGUI _LevelTitle = null;
	
	public bool _DoLanguageFontSwaps = true;
	
	public Transform _Transform = null;
	protected Canvas _myCanvas = null;

	[Header("Showing Behavior")]
	public bool _ShowOnSelectedOnly = false;
	public float _ShowTransitionDur = 0.5f;
	protected Vector3 _ShowScale = Vector3.one;
	/// <summary>
	/// 0 is hidden and 1 is fully shown; Awake sets it to 0 so the canvas grows in.
	/// </summary>
	private float _CurrentShowAmount = 1f;

	[Header("Juice")]
	public AudioClip _ShowSFX;
	public AudioClip _HideSFX;
	public float _ShowSFXVolume = 1f;
	public float _HideSFXVolume = 1f;

	[Header("Stars")]
	public Graphic _pnlStars;
	public Graphic _StarFilled;
	public Graphic _StarUnfilled;
	
	private pcOverWorld_LevelMarker _myMarker;
	private bool _HasSetInfo = false;
	
	public void Awake()
	{
		// NODE graph has scale
		if(_Transform == null)
		{
			_Transform = transform;
		}
		
		_myMarker = GetComponent<pcOverWorld_LevelMarker>();
		
		// El Cheapo, if you niether set canvas, TMProText will try to setup and cache
		if(_myCanvas == null)
		{
			_myCanvas = _LevelTitle.canvas;
		}
		
		// Init default text for game graphical starts
		
		if(_LevelTitle)
		{
			// Placeholder title shown until UpdateProgressCanvas runs, and kept for locked levels.
			_LevelTitle.text = "?????";
			
			if(_DoLanguageFontSwaps)
			{
				pcFontSwapLibrary.SwapForObject(_LevelTitle.gameObject);
			}
		}
		
		// Stars
		_pnlStars.gameObject.SetActive(false);
		// The filled and unfilled stars are templates that are cloned under _pnlStars and stay
		// hidden themselves.
		_StarFilled.gameObject.SetActive(false);
		_StarUnfilled.gameObject.SetActive(false);
		
		// Show
		_ShowScale = _Transform.localScale;
		
		_CurrentShowAmount = 0f;
		UpdateShowScale();
	}

	public void Update()
	{
		// SetInfo
		if(!_HasSetInfo)
		{
			// Done here rather than in Awake so the marker has already read its live level data.
			_HasSetInfo = true;
			UpdateProgressCanvas(_myMarker);
		}
		
		// Show Logic
		bool isShowing = true;
		if(_ShowOnSelectedOnly)
		{
			isShowing = _myMarker.IsSelected;
		}
		
		if(isShowing)
		{
			_myCanvas.enabled = true;
			
			// Plays only when starting from fully hidden, and not within the first second after
			// the scene loads.
			if(_ShowSFX && _CurrentShowAmount == 0f && Time.timeSinceLevelLoad > 1f)
			{
				pcSoundManager.PlaySFX(_ShowSFX, inVolume:_ShowSFXVolume);
			}
			
			// With a duration of 0.5 s the amount rises by 2 per second, so going from 0 to 1
			// takes half a second.
			_CurrentShowAmount += Time.deltaTime / _ShowTransitionDur;
			if(_CurrentShowAmount > 1f)
			{
				_CurrentShowAmount = 1f;
			}

			UpdateShowScale();
		}
		else
		{
			// Plays only when starting from fully shown. Hiding only shrinks the transform; the
			// canvas stays enabled.
			if(_HideSFX && _CurrentShowAmount >= 1f)
			{
				pcSoundManager.PlaySFX(_HideSFX, inVolume:_HideSFXVolume);
			}
			
			_CurrentShowAmount -= Time.deltaTime / _ShowTransitionDur;
			if(_CurrentShowAmount < 0f)
			{
				_CurrentShowAmount = 0f;
			}

			UpdateShowScale();
		}
	}
	
	public void UpdateProgressCanvas(pcOverWorld_LevelMarker inMarker)
	{
		pcLevelDefinition _LevelDefinition = inMarker._LevelDefinition;
		
		CLevelData _LevelData = inMarker.LevelData;

		// Lock state is read from the marker found in Awake, while the title and star data come
		// from inMarker.
		if(!_myMarker._IsUnlocked)
		{
			_LevelTitle.text = "?????";
			
			_pnlStars.gameObject.SetActive(false);
		}
		else
		{
			// Level title
			_LevelTitle.text = _LevelDefinition._WipDisplayName;
			
			// Num stars
			int numStarsEarned = _LevelData != null ? _LevelData._StarsEarned : 0;
			// Example: _MaxStars 3 with 1 earned gives 1 filled and 2 unfilled clones; 5 earned
			// gives 5 filled and, after the clamp, 0 unfilled.
			int numStarsRemaining = _LevelDefinition._MaxStars - numStarsEarned;

			if(numStarsRemaining < 0)
			{
				numStarsRemaining = 0;
			}

			_pnlStars.gameObject.SetActive(true);

			// Clones are added on each run without clearing earlier ones; Update calls this once,
			// guarded by _HasSetInfo.
			for(int i = 0; i < numStarsEarned; i++)
			{	
				GameObject star = Instantiate(_StarFilled.gameObject, _pnlStars.transform) as GameObject;
				star.SetActive(true);
			}
			
			for(int i = 0; i < numStarsRemaining; i++)
			{
				GameObject star = Instantiate(_StarUnfilled.gameObject, _pnlStars.transform) as GameObject;
				star.SetActive(true);
			}

			_StarFilled.gameObject.SetActive(false);
			_StarUnfilled.gameObject.SetActive(false);
		}
	}
	
	protected void UpdateShowScale()
	{
		// A show amount of 0 maps to 1% of the original scale rather than to zero.
		_Transform.localScale = _ShowScale * (_CurrentShowAmount > 0f ? _CurrentShowAmount : 0.01f);
	}
}
