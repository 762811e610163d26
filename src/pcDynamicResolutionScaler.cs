using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class pcDynamicResolutionScaler : MonoBehaviour, IDynamicResolutionConfigChange, IConfigSettingChanged
{
	// PUBLIC FIELDS

	public bool _IsEnabled = true;

	// TImings here represent FPS, wich should be higher when there is less work to do
	[Header("Resolutions at which we'll increase/decrease rez by increment")]
	public double _FPStoDecreaseScale = 50;
	public double _FPStoIncresaeScale = 55;

	public float scaleWidthIncrement = 0.1f;
	public float scaleHeightIncrement = 0.1f;
	public float _UpdateInterval = 1.0f;

	[Header("Scale bounds")]
	public float maxResolutionWidthScale = 1f;
	public float maxResolutionHeightScale = 1f;

	public float minResolutionWidthScale = 0.5f;
	public float minResolutionHeightScale = 0.5f;

	[Header("Debug Display")]
	public bool _DisplayStats = false;
	public Text _StatsText = null;

	protected Canvas _StatsCanvas;

	protected float _LastChangeTime = 0;

	// RUNTIME STATE
	private float m_widthScale = 1f;
	private float m_heightScale = 1f;

	FrameTiming[] frameTimings = new FrameTiming[3];

	const uint kNumFrameTimings = 2;

	uint _IntervalFrames = 0;
	protected const uint cMaxFrames = 60;
	protected double _AverageGPUTime;
	protected double _AverageCPUTime;

	double[] _IntervalGPUs = new double[cMaxFrames];
	double[] _IntervalCPUs = new double[cMaxFrames];


	// Use this for initialization
	void Start()
	{
		if (_StatsText)
		{
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (!_IsEnabled) return; // do nothing

		GetFrameTimings();

		// wait until the update interval has elapsed
		if (Time.unscaledTime < _LastChangeTime + _UpdateInterval) return; 
		_AverageGPUTime = 0;
		_AverageCPUTime = 0;
		int AverageCPUCount = 0;
		for (int i = 0; i < _IntervalFrames; ++i)
		{
			_AverageGPUTime += _IntervalGPUs[i];
			if (_IntervalCPUs[i] < 1000)
			{
				// Ignore the bogus times that we get due to loads etc
				_AverageCPUTime += _IntervalCPUs[i];
				AverageCPUCount++;
			}
		}
		// Empty intervals are impossible here: each Update that reaches this point has just stored
		// one sample, so _IntervalFrames is at least 1.
		_AverageGPUTime /= _IntervalFrames;
		// If every CPU sample in the interval was 1000 ms or more, AverageCPUCount is 0 and this
		// yields NaN or infinity; the stats text then shows 0 for it.
		_AverageCPUTime /= AverageCPUCount;
		_LastChangeTime = Time.unscaledTime; // remember for next interval
		_IntervalFrames = 0; // clear down for next interval

		if (_AverageGPUTime == 0)
			return; // awaiting valid timers

		// record existing widths
		float previousWidthScale = m_widthScale;
		float previousHeightScale = m_heightScale;

		int SliderChange = 0;

		// Frame rate is taken from GPU time only, in milliseconds; e.g. an average of 20 ms gives
		// 1000 / 20 = 50 FPS.
		double FPS = (1000 / _AverageGPUTime);
		// Between the two thresholds the scale holds steady, e.g. 52 FPS with the defaults 50 and
		// 55, which keeps it from flipping every interval.
		if (FPS < _FPStoDecreaseScale)
		{
			SliderChange = -1;
			m_heightScale = Mathf.Max(minResolutionHeightScale, m_heightScale - scaleHeightIncrement);
			m_widthScale = Mathf.Max(minResolutionWidthScale, m_widthScale - scaleWidthIncrement);
		}
		else if (FPS > _FPStoIncresaeScale)
		{
			SliderChange = 1;
			m_heightScale = Mathf.Min(maxResolutionHeightScale, m_heightScale + scaleHeightIncrement);
			m_widthScale = Mathf.Min(maxResolutionWidthScale, m_widthScale + scaleWidthIncrement);
		}

		// only resize buffers when there is an actual change
		if (m_widthScale != previousWidthScale || m_heightScale != previousHeightScale)
		{
			ScalableBufferManager.ResizeBuffers(m_widthScale, m_heightScale);
		}

		// DEBUG
		if (_StatsText && _DisplayStats)
		{
			// Shows the resolution actually in use, e.g. 0.8 x 1920 = 1536 wide.
			int w = (int)Mathf.Ceil(ScalableBufferManager.widthScaleFactor * Screen.currentResolution.width);
			int h = (int)Mathf.Ceil(ScalableBufferManager.heightScaleFactor * Screen.currentResolution.height);
			string dbgStatsText = string.Format("Scale: {0:F2}x{1:F2}\nRes: {2}x{3}\nGPU: {4:F2} CPU: {5:F2}\nChange: {6}", m_widthScale, m_heightScale, w, h, (_AverageGPUTime < 1000) ? _AverageGPUTime : 0d, (_AverageCPUTime < 1000) ? _AverageCPUTime : 0d, SliderChange == 0 ? "" : SliderChange > 0 ? "++++" : "----");

			_StatsText.text = dbgStatsText;
		}
	}

	void GetFrameTimings()
	{
		// Only the first cMaxFrames samples of an interval are kept; later frames are dropped
		// until Update averages and resets the count.
		if (_IntervalFrames >= cMaxFrames)
			return;

		FrameTimingManager.CaptureFrameTimings();
		// GetLatestTimings only returns data after CaptureFrameTimings has run, so these two calls
		// must stay in this order.
		FrameTimingManager.GetLatestTimings(kNumFrameTimings, frameTimings);

		// timings seem a bit wrong with monster spikes, but the average is ok-ish
		_IntervalGPUs[_IntervalFrames] = frameTimings[0].gpuFrameTime;
		_IntervalCPUs[_IntervalFrames] = frameTimings[0].cpuFrameTime;
		_IntervalFrames++;
	}

	public void OnSceneLoaded(Scene inScene, LoadSceneMode inMode)
	{
		// Make sure we start at the correct resolution
		ScalableBufferManager.ResizeBuffers(m_widthScale, m_heightScale);
	}

	public void OnDynamicResolutionConfigChange()
	{
		// The current field value is the fallback when the setting is absent.
		_IsEnabled = pcConfig.Instance.GetBool("GRAPHICS.EnableDynamicResolution", _IsEnabled);

		if (!_IsEnabled)
		{
			// Resets the scale on disable, so rendering returns to full size.
			m_widthScale = 1f;
			m_heightScale = 1f;
			ScalableBufferManager.ResizeBuffers(m_widthScale, m_heightScale);

			if (_StatsText)
			{
				_StatsCanvas.gameObject.SetActive(false);
			}
			// Restarting the interval and sample count keeps samples from before the change out of
			// the next average.
			_LastChangeTime = Time.unscaledTime;
			_IntervalFrames = 0;
			return;
		}

		if ( _StatsText )
		{
			_StatsCanvas.gameObject.SetActive(_DisplayStats);
		}
			
		_LastChangeTime = Time.unscaledTime;
		_IntervalFrames = 0;
	}

	public void OnConfigSettingChanged(string inSetting)
	{
		if (inSetting.ToLower() == "graphics.enabledynamicresolution")
			OnDynamicResolutionConfigChange();
	}



	protected static pcDynamicResolutionScaler sInstance = null;

	public static pcDynamicResolutionScaler Instance
	{
		get
		{
			return sInstance;
		}
	}

	void Awake()
	{
		if (sInstance != null)
		{
			// A second copy destroys itself so only the first instance stays registered and
			// receives scene and config events.
			DestroyImmediate(gameObject);
		}
		else
		{
			sInstance = this;

			_IsEnabled = pcConfig.Instance.GetBool("GRAPHICS.EnableDynamicResolution", _IsEnabled);

			// _StatsCanvas stays null without a text, which is why every canvas use first checks
			// _StatsText.
			_StatsCanvas = _StatsText ? (_StatsText.canvas as Canvas) : null;

			if (_StatsText && _StatsCanvas)
			{
				_StatsText.text = "";
				_StatsCanvas.gameObject.SetActive(_IsEnabled && _DisplayStats);
			}

			SceneManager.sceneLoaded += OnSceneLoaded;

			// register with event system for config change
			pcEventSystem.Register<IDynamicResolutionConfigChange>(this);
			pcEventSystem.Register<IConfigSettingChanged>(this);

			Debug.Log( "pcDynamicResolutionScaler Created, enabled: " + _IsEnabled);
		}
	}

	// Use this for destruction
	void OnDestroy()
	{
		// Only the registered instance unhooks, so a destroyed duplicate leaves the live one's
		// events in place.
		if (sInstance != this)
		{
			return;
		}

		// unregister
		pcEventSystem.Unregister<IDynamicResolutionConfigChange>(this);
		pcEventSystem.Unregister<IConfigSettingChanged>(this);

		sInstance = null;

		SceneManager.sceneLoaded -= OnSceneLoaded;

		Debug.Log( "pcDynamicResolutionScaler Destroying");
	}

}
