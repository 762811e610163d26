/*
 * Pause menu that freezes gameplay by setting Time.timeScale to 0 while its canvas is shown, and
 * restores the earlier scale on hide. Update toggles the menu when the configured Rewired button
 * is released, except in photo mode, and opening also requires the level logic to be allowed to
 * update. Show and Hide broadcast PC.ILevelPauseMenu, and a static instance keeps only the first
 * menu active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class pcLevelPauseMenu : MonoBehaviour
{
	// interface -----------------------------------
	public static bool IsShowing { get; private set; }
	
	private Canvas _myCanvas;	
	
	public bool	   _AllowShowWithButton = true;
	public string  _ShowButton = "Pause";
	
	public GameObject _FirstSelectButton;
	
	public PC.CAudioClipList _ShowSFX;
	public PC.CAudioClipList _HideSFX;
	
    /// <summary>
    /// Saved in Show so that Hide restores whichever scale was active, not just 1.
    /// </summary>
    private float _LastTimeScale =1;

	// interface
	void Start()
	{
		_myCanvas = GetComponentInChildren<Canvas>(true);
		_myCanvas.gameObject.SetActive(false);
    }

	void Update()
	{
		// Code
		if (pcPhotoMode.IsPhotomodeActive)
			return;


		// Reacts on release, so holding the button does nothing until it is let go.
		if (pcEngineObject.DefaultRewiredPlayer.GetButtonUp(_ShowButton))
		{
			if (IsShowing == false)
			{
				if (_AllowShowWithButton && pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate())
				{
					Show();
					return;
				}
			}
			else
			{
				Hide();
			}
		}
    }
	
	public  virtual void Show()
	{
		// The guards make repeated calls harmless. For example, a second Show cannot overwrite
		// _LastTimeScale with the 0 it just set.
		if (IsShowing)
			return;
		IsShowing = true;

		_LastTimeScale = Time.timeScale;
		Time.timeScale = 0;

		_myCanvas.gameObject.SetActive(true);
		EventSystem.current.SetSelectedGameObject(_FirstSelectButton);

        // Events
        pcEventSystem.Execute<PC.ILevelPauseMenu>(null, (p, e) => p.OnLevelPauseMenu(true));
		_ShowSFX.Play();
	}
	
	public  virtual void Hide()
	{
		if (IsShowing == false)
			return;
		IsShowing = false;

		_myCanvas.gameObject.SetActive(false);
		Time.timeScale = _LastTimeScale;

        // Events
        pcEventSystem.Execute<PC.ILevelPauseMenu>(null, (p, e) => p.OnLevelPauseMenu(false));
        _HideSFX.Play();
	}
	
	public interface IRefreshable
	{
		void Refresh();
	}
	
	public void RequestRefresh()
	{
		// includeInactive is not passed, so only active children are refreshed.
		foreach(var col in GetComponentsInChildren<IRefreshable>())
		{
			col.Refresh();
		}
	}
	
	protected static pcLevelPauseMenu sInstance;
	
	protected virtual void Awake()
	{
		// A later duplicate deactivates its own GameObject and leaves the first instance
		// registered.
		if (sInstance != null)
		{
			this.gameObject.SetActive(false);
			return;
		}

		sInstance = this;
	}
	
    void OnDestroy()
    {
        if (sInstance == this)
        {
            sInstance = null;
        }
    }
	
	public static pcLevelPauseMenu Instance
	{
		get
		{
			// The lazy lookup covers access before Awake runs or after the registered instance was
			// destroyed.
			if (sInstance == null)
			{
				sInstance = FindFirstObjectByType<pcLevelPauseMenu>();
			}
			
			return sInstance;
		}
	}
}
