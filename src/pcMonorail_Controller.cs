/*
 * Moves this object along _MoveDir after a start delay, speeding up to a capped speed, and
 * deactivates it once its lifetime runs out.
 */
using UnityEngine;

public class pcMonorail_Controller : MonoBehaviour
{
	public Vector3 _MoveDir = new Vector3(0.0f, 0.0f, 1.0f);

	public float _StartDelay = 1.5f;
	public float _MoveSpeed = 5.0f;
	public float _MoveAcceleration = 5.0f;
	public float _DisappearTime = 10.0f;

	float _CurSpeed = 0.0f;

	// Start is called before the first frame update
	private void Start()
	{
	}

	// Update is called once per frame
	private void Update()
	{
		if (_StartDelay > 0.0f)
		{
			_StartDelay -= Time.deltaTime;
			return;
		}

		// Speed rises by _MoveAcceleration per second up to _MoveSpeed; with both at 5, full speed
		// is reached after one second of motion.
		_CurSpeed = Mathf.Clamp(_CurSpeed + _MoveAcceleration * Time.deltaTime, 0.0f, _MoveSpeed);
		transform.position += _MoveDir * _CurSpeed * Time.deltaTime;

		// Lifetime only counts down after the delay, so with defaults the object hides about 11.5
		// s after its first update.
		_DisappearTime -= Time.deltaTime;
		if (_DisappearTime <= 0.0f)
		{
			gameObject.SetActive(false);
		}
	}
}
