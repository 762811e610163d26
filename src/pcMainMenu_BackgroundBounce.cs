using UnityEngine;

/// <summary>
/// Bounces the *forground* of the main menu... The tool box stuff. A shared asset from the mod host, but provides some fun movement, nice....
/// </summary>
public class pcMainMenu_BackgroundBounce : MonoBehaviour
{
	public float _AngleVariation = 10.0f;
	public float _ScaleVariation = 0.1f;
	public float _BounceDuraiton = 1.0f;


	private RectTransform _MyTransform;
	private float _BaseScale = 1.0f;
	private float _TargetScale = 1.0f;
	private float _LastScale = 1.0f;
	private float _TargetRot = 0.0f;
	private float _LastRot = 0.0f;
	private float _BounceTimer = 0.0f;


	private void Start()
	{
		_MyTransform = GetComponent<RectTransform>();
		// Starting the timer at the full duration makes the first Update pick a target straight
		// away.
		_BounceTimer = _BounceDuraiton;
		_BaseScale = _MyTransform.localScale.x;
	}
	private void Update()
	{
		if (_BounceTimer >= _BounceDuraiton)
		{
			_BounceTimer = 0.0f;
			_LastScale = _TargetScale;
			_LastRot = _TargetRot;
			// Scale only grows from the base, by up to the variation; rotation swings both ways
			// around zero.
			_TargetScale = _BaseScale + Random.Range(0.0f, _ScaleVariation);
			_TargetRot = Random.Range(-_AngleVariation, _AngleVariation);
		}
		// Each bounce eases linearly from the previous target to the new one, so motion stays
		// continuous. A zero duration gives NaN here.
		float t = Mathf.Clamp01(_BounceTimer / _BounceDuraiton);
		float rot = Mathf.Lerp(_LastRot, _TargetRot, t);
		float scale = Mathf.Lerp(_LastScale, _TargetScale, t);
		_MyTransform.localScale = Vector3.one * scale;
		_MyTransform.localRotation = Quaternion.Euler(0, 0, rot);
		_BounceTimer += Time.deltaTime;
	}
}
