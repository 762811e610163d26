/*
 * Shows an on-screen frame-rate readout and averaged GPU and CPU frame times on a child Canvas,
 * toggled with F11 when pcEngineObject.ShouldAllowCheats returns true. On each frame while shown,
 * Update stores the frame's delta time and UpdateFrameTimings captures one FrameTimingManager
 * sample. Every _UpdateInterval seconds of unscaled time, each list is averaged into its text and
 * cleared, with each list on its own clock. The shown state is static, so IsShowing reports it to
 * other code, and it resets when the counter is destroyed.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class CFPSCounterCanvas : MonoBehaviour
{
	public bool _StartShowing = true;

	protected static bool			_IsShowing = false;
	public static bool				IsShowing
	{
		get
		{
			return _IsShowing;
		}
	}

	private Canvas	_myCanvas;

	public Text _txtUpdateText;             //reference to the text object
	public Text _txtFrameTimingsText;
	public float _UpdateInterval = .5f;

	[Header("Recolor for FPS")]
	public bool _ChangeColorOnLowFPS = true;
	public float _ColorChangeFPSTeshold = 30.0f;

	protected List<float>     _Frames = new List<float>();
	protected float           _LastRefreshTime;
	private Color _TextBaseColor = Color.yellow;
	protected StringBuilder _StringBuilder = new StringBuilder();

	private void Awake()
	{
		// Don't destroy from scene to scene
		if (this.transform.parent == null)
		{
			// Only a root object is marked to survive scene loads; a parented counter stays tied
			// to its parent.
			GameObject.DontDestroyOnLoad(this);
		}

		// A child Canvas is required. It starts hidden, and SetVisible below shows it when
		// _StartShowing is on.
		_myCanvas = GetComponentInChildren<Canvas>();
		_myCanvas.enabled = false;

		if ( _StartShowing )
		{
			SetVisible(true);
		}

		_txtUpdateText.text = "";
		_txtFrameTimingsText.text = "";

		// Captures the inspector color so that the low-FPS red can be undone later.
		_TextBaseColor = _txtUpdateText.color;

		Debug.Log("FPSCounter awakes!");
	}

	void OnDestroy()
	{
		_IsShowing = false;
	}


	public void SetVisible(bool inIsIt)
	{
		_IsShowing = inIsIt;
		_myCanvas.enabled = inIsIt;
	}

	void Update()
	{
		if ( pcEngineObject.ShouldAllowCheats() && Input.GetKeyUp(KeyCode.F11))
		{
			SetVisible(!_IsShowing);
		}

		if ( !_IsShowing )
			return;

		_Frames.Add(Time.deltaTime);

		UpdateFrameTimings();

		if (Time.unscaledTime >= _LastRefreshTime + _UpdateInterval)
		{
			float     _DeltaSum = 0.0f;
			for (int i = 0; i < _Frames.Count; i++)
			{
				_DeltaSum += _Frames[i];
			}
			// Example: 30 frames of 0.0167 s in a 0.5 s interval sum to 0.5 s, giving a 16.67 ms
			// average and 30 / 0.5 = 60 fps. The fps figure divides by the configured interval,
			// not by the measured elapsed time.
			_DeltaSum = (_DeltaSum * 1000.0f) / _Frames.Count;
			float     _FPS = _Frames.Count / _UpdateInterval;

			_StringBuilder.Clear();
			_StringBuilder.Append(Mathf.RoundToInt(_FPS));
			_StringBuilder.Append(" fps\n");
			_StringBuilder.Append(Mathf.Round(_DeltaSum * 100.0f) / 100.0f); // just a slightly lame method to show only 2 decimal digits
			_StringBuilder.Append("ms");
			_txtUpdateText.text = _StringBuilder.ToString();

			_LastRefreshTime = Time.unscaledTime;
			_Frames.Clear();

			if ( _ChangeColorOnLowFPS )
			{
				// Both texts turn red below the threshold (for example 25 fps under 30) and
				// otherwise revert to the captured base color.
				_txtUpdateText.color = _FPS < _ColorChangeFPSTeshold ? Color.red : _TextBaseColor;
				_txtFrameTimingsText.color = _FPS < _ColorChangeFPSTeshold ? Color.red : _TextBaseColor;
			}
		}
	}

	private FrameTiming[]			_FrameTimings = new FrameTiming[ 3 ];

	// Neat per https://blogs.unity3d.com/2019/09/18/easily-find-cpu-and-gpu-bottlenecks-with-the-new-frame-timing-manager-api/ 2019
	private const uint								kNumFrameTimings = 2;

	/// <summary>
	/// Per-interval sample buffers. GetFrameTimings stops adding once cMaxFrames samples are
	/// stored, so at most 60 frames count toward one average.
	/// </summary>
	private double[] _IntervalGPUs = new double[cMaxFrames];
	private double[] _IntervalCPUs = new double[cMaxFrames];
	private uint _IntervalFrames = 0;
	protected const uint cMaxFrames = 60;
	protected double _AverageGPUTime = 0.0;
	protected double _AverageCPUTime = 0.0;
	protected float _LastFrameTimingUpdateTime = 0;

	protected void UpdateFrameTimings()
	{
		// GPU and CPU can be measured probably as close to the same frame here, as is an ok estimate of both
		GetFrameTimings();

		// Update the displayed timing values at a reduced frequency
		if (Time.unscaledTime < _LastFrameTimingUpdateTime + _UpdateInterval)
			return;

		_AverageGPUTime = 0.0f;
		_AverageCPUTime = 0.0f;

		int		datacount = 0;
		for (int i = 0; i < _IntervalFrames; ++i)
		{
			_AverageGPUTime += _IntervalGPUs[i];
			// CPU samples of 1000 ms or more are left out of the CPU average, while all GPU
			// samples are counted. Displayed values of 1000 or more show as 0.
			if ( _IntervalCPUs[i] < 1000.0 )
			{
				_AverageCPUTime += _IntervalCPUs[i];
				datacount++;
			}
		}

		_AverageGPUTime /= (double)_IntervalFrames;
		_AverageCPUTime /= datacount;

		_LastFrameTimingUpdateTime = Time.unscaledTime;
		_IntervalFrames = 0;

		if ( _txtFrameTimingsText )
		{
			_txtFrameTimingsText.text = string.Format("GPU: {0:F2} CPU: {1:F2}", (_AverageGPUTime < 1000.0 ? _AverageGPUTime : 0.0), (_AverageCPUTime < 1000.0 ? _AverageCPUTime : 0.0));
		}
	}

	void GetFrameTimings()
	{
		if (_IntervalFrames >= cMaxFrames)
			return;

		// get CPU and GPU frame times for current frame (in milliseconds)
		// done per frame as to not miss frames that become too long
		FrameTimingManager.CaptureFrameTimings();
		FrameTimingManager.GetLatestTimings(kNumFrameTimings, _FrameTimings);

		_IntervalGPUs[_IntervalFrames] = _FrameTimings[0].gpuFrameTime;
		_IntervalCPUs[_IntervalFrames] = _FrameTimings[0].cpuFrameTime;

		_IntervalFrames++;
	}

}
