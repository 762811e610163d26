using UnityEngine;


/// <summary>
/// 
/// A cutout character consistes of a 2D character in a 3D cutout arrangement, so this allows things such as bouncing while talking
/// 
/// </summary>
public class pcCutscene_CutoutCharacterController : MonoBehaviour {

	[Header("Settings")]
	public float				_SayBounceAmount = 0.15f;
	public float				_SayBounceDuration = 1f;
	public float				_SayBounceBumps = 5f;

	/// <summary>
	/// Any value of zero or below means no speaking bounce is active.
	/// </summary>
	float						_BounceStartTime = -1;

	[Header("Idle Bounce")]
	public bool					_DoIdleBounce = true;
	public float				_IdleBounceAmount = 0.025f;
	public float				_IdleBounceDuration = 5f;
	public float				_IdleBounceOffset = 0.5f;

	protected Vector3			_BaseScale;


	void Start() 
	{
		// Captured once; later outside changes to the scale are overwritten every frame by this
		// base.
		_BaseScale = transform.localScale;	
	}

	///Callback. Bounce someone while they speak
	public void SayBounce()
	{
		_BounceStartTime = Time.time;
	}


	void Update() 
	{
		//Animate an idle bounce
		Vector3	finalScale = _BaseScale;
		if (_DoIdleBounce)
		{
			// Maps the sine into 0..1 over one _IdleBounceDuration period; the offset is a
			// fraction of a cycle, so 0.5 shifts it by half a period.
			float	scaleFactor = (1f + Mathf.Sin( Time.time * Mathf.PI * 2f / _IdleBounceDuration + _IdleBounceOffset * Mathf.PI * 2f)) / 2f;
			// Height varies by plus or minus _IdleBounceAmount of the base; e.g. 0.025 moves a
			// scale of 1 between 0.975 and 1.025.
			finalScale.y += Mathf.Lerp( -finalScale.y * _IdleBounceAmount, finalScale.y * _IdleBounceAmount, scaleFactor); 
		}


		//Is the bounce active?
		if (_BounceStartTime > 0)
		{
			//What time is it?
			float	f;
			// Normalised progress: 0 at the call to SayBounce, reaching 1 after _SayBounceDuration
			// seconds.
			f = Mathf.Clamp01( (Time.time - _BounceStartTime) / _SayBounceDuration );

			//Are we done?
			if (f >= 1)
			{
				_BounceStartTime = -1;
			}
			//If we have more time on our bounce, animate us
			else
			{
				//Bounce our scale
				float	scaleFactor = (1f + Mathf.Sin(f * Mathf.PI * _SayBounceBumps)) / 2f;
				scaleFactor = Mathf.Lerp(scaleFactor, 0.5f, f);		//Mix back towards 50% over time, so our bounce trails off and we don't clamp at +1 change in amount

				//Scale our scale
				finalScale.y += Mathf.Lerp( -finalScale.y * _SayBounceAmount, finalScale.y * _SayBounceAmount, scaleFactor); 
				transform.localScale = finalScale;
			}
		}

		//If our bounce didn't alter our transform, do so now with our calculated scale (which is bounce + idle)
		transform.localScale = finalScale;
	}
	
}
