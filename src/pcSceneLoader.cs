/*
 * Runs a loading screen between scenes. The static LoadScene stores the target name and opens the
 * loader scene, where this component waits a few frames and then starts an asynchronous load with
 * activation held back. Each frame it animates trailing dots, a fill image and a percentage from
 * the load progress. Once the load reaches the 0.9 hold point and any minimum wait has passed, it
 * activates the new scene at once or shows a finished prompt and waits for a key. When
 * ENGINE.SceneLoadScreenEnable is false, LoadScene loads the target directly.
 */
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine;
using System.Collections;

public class pcSceneLoader : MonoBehaviour
{
    #region Members

    private const bool _UseLoaderScene = true;

    [Header( "wait" )]
    public float _MinWaitTime = 0;

    /// <summary>
    /// Counted in frames, not seconds: Update subtracts 1 each frame, so from 3 the load starts on
    /// the fourth Update (3, 2, 1, 0, then -1).
    /// </summary>
    protected float _StartDelay = 3;

    [Header( "Spoof Load" )]
    public bool _SpoofLoad = false;
    protected float _SpoofProgress = 0;

    [Header( "Loading Sprite Fill" )]
    public Image _LoadingFillImage = null;

    [Header( "The 'Loading...' text" )]
    public TextMeshProUGUI _UpdateText = null;
    public string _LocGroup = "pcSceneLoader";
    public float _UpdateTextDelay = 0.2f;
    public int _UpdateTextMaxDots = 5;
    protected string _UpdateTextBaseText;
    protected float _UpdateTextTimer = 0;
    protected int _UpdateTextIndex = 0;

    [Header( "Percentages" )]
    public Text _LoadPercentText = null;
    public bool _OnFinishedHidePercent = true;

    [Header( "Game Loaded Text" )]
    public GameObject _OnFinishedTextToActivate = null;
    public bool _OnFinishedHideUpdateText = false;


    protected AsyncOperation _SceneAsyncLoad = null;

    protected bool _HasStarted = false;
    protected bool _ShouldClearUnusedAssests = false;

    /// <summary>
    /// Static so the name survives the switch into the loader scene, where a fresh instance reads
    /// it.
    /// </summary>
    private static string _SceneToLoad = null;
    private static bool _WaitForInput = true;

    /// <summary>
    /// The wait flag is set before either branch but only matters on the loader path; a direct load
    /// ignores it.
    /// </summary>
    public static void LoadScene(string inName, bool inWaitForInput = false) 
    { 
        _WaitForInput = inWaitForInput;
        
        if (pcConfig.Instance.GetBool("ENGINE.SceneLoadScreenEnable", true)) {
            Debug.Log("pcSceneLoader: Loading Next Scene " + inName);
            _SceneToLoad = inName;
            SceneManager.LoadScene("pcSceneLoader");
        } else {
            _SceneToLoad = null;
            if (!string.IsNullOrEmpty(inName)) {
                Debug.Log("pcSceneLoader: Loading Next Scene directly " + inName);
                SceneManager.LoadScene(inName);
            }
            else
            {
                Debug.LogError("pcSceneLoader: loading next scene, but no next scene was passed in!");
            }
            
        }
    }

    public static void LoadScene_SkipLoader(string inName)
    {
        Debug.Log("pcSceneLoader: Loading Next Scene skipping Load Screen: " + inName);
        SceneManager.LoadScene(inName);
    }

    #endregion

    #region Main Functions

    void Awake()
    {
        if( _LoadingFillImage )
            _LoadingFillImage.fillAmount = 0;
    }

    void Start()
    {
        _SpoofLoad = false;

        if( _OnFinishedTextToActivate )
            _OnFinishedTextToActivate.SetActive( false );

        if( _LoadPercentText )
            _LoadPercentText.text = "";

        if( _UpdateText )
        {
            // Localizes the text once; Update rebuilds the text from this base on each tick so
            // dots never pile up.
            _UpdateTextBaseText = pcTextPreparer.sInstance.Prepare( _UpdateText.text, _LocGroup );
            _UpdateText.text = _UpdateTextBaseText;
        }

    }

    void Update()
    {
        if( !_HasStarted )
        {
            _StartDelay -= 1;
            if( _StartDelay < 0 )
            {
                _HasStarted = true;

                if( !_SpoofLoad && string.IsNullOrEmpty( _SceneToLoad ) )
                {
                    // With no load started, later frames only animate the text, and the finish
                    // check never passes.
                    Debug.LogError( "pcSceneLoader: Started, but scene to load is Null. We shall now freeze!" );
                    return;
                }

                if( _SpoofLoad )
                {
                    Debug.Log( "pcSceneLoader: Spoofing Load!" );
                }
                else
                {
                    Debug.Log( "pcSceneLoader: Started with: " + _SceneToLoad );
                    StartCoroutine( LoadNewScene() );
                }
            }
            return;
        }
        if( _UpdateText != null )
        {
            _UpdateTextTimer -= Time.deltaTime; 
            if( _UpdateTextTimer <= 0 )
            {
                _UpdateTextTimer = _UpdateTextDelay;

                // With _UpdateTextMaxDots at 5, the dot count runs 1, 2, 3, 4, 5, 0 and repeats,
                // one step every _UpdateTextDelay seconds.
                _UpdateTextIndex++;

                if( _UpdateTextIndex > _UpdateTextMaxDots )
                    _UpdateTextIndex = 0;

                _UpdateText.text = _UpdateTextBaseText;

                for( int i = 0; i < _UpdateTextIndex; ++i )
                {
                    _UpdateText.text += ".";
                }
			}
        }

        float progress = 0;

        if( !_SpoofLoad )
        {
            // While activation is held, Unity reports at most 0.9 here, so the bar and percentage
            // stop at 90% until the scene activates.
            progress = _SceneAsyncLoad != null ? _SceneAsyncLoad.progress : 0;
        }
        else
        {
            _SpoofProgress += Time.deltaTime / 10;
            progress = _SpoofProgress;
        }

        if( _LoadingFillImage )
            _LoadingFillImage.fillAmount = progress;

        if( _LoadPercentText )
            _LoadPercentText.text = Mathf.Round( progress * 100 ) + "%";

        if( _MinWaitTime > 0 )
        {
            // Uses unscaled time so the minimum wait still runs out when Time.timeScale is 0;
            // until then the finish check below is skipped.
            _MinWaitTime -= Time.unscaledDeltaTime;
            return;
        }

        // 0.9 is where an async load with allowSceneActivation false stops, so this is the
        // earliest point at which the scene can be activated.
        if( ( _SpoofLoad && _SpoofProgress >= 1f ) ||
            ( _SceneAsyncLoad != null && ( _SceneAsyncLoad.isDone || _SceneAsyncLoad.progress >= 0.9f ) ) )
        {
            if( _OnFinishedTextToActivate && _WaitForInput )
                _OnFinishedTextToActivate.SetActive( true );

            if( _OnFinishedHideUpdateText && _UpdateText )
                _UpdateText.gameObject.SetActive( false );

            if( _OnFinishedHidePercent && _LoadPercentText )
                _LoadPercentText.gameObject.SetActive( false );


            // Without input waiting, the scene activates as soon as loading is ready; otherwise
            // any held key on a real load triggers it. The allowSceneActivation check makes the
            // switch happen only once.
            if( !_WaitForInput || ( Input.anyKey && !_SpoofLoad ) )
            {
                if ( !_SceneAsyncLoad.allowSceneActivation )
                {
                    Debug.Log( "pcSceneLoader: Done! Allowing scene activation..." );
					_SceneToLoad = null;
					_SceneAsyncLoad.allowSceneActivation = true;
                }

            }
        }
    }
    #endregion

    #region Utility Functions
    /// <summary>
    /// Holds activation so Update decides when the new scene replaces the loader, and clears the
    /// static name right away so the next LoadScene call sets it afresh.
    /// </summary>
    IEnumerator LoadNewScene()
    {
		if( _SceneToLoad == "" || _SceneToLoad == null )
		{
			yield break;
		}

		_SceneAsyncLoad = SceneManager.LoadSceneAsync( _SceneToLoad );
        _SceneAsyncLoad.allowSceneActivation = false;

        _SceneToLoad = null;

        yield return _SceneAsyncLoad;
    }


    #endregion
}
