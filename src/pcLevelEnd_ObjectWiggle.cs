/*
 * Shakes an object on the X and Z axes for a short time around the position it had at Start, and
 * records that a shake was triggered. TriggerWiggle sets the flag and starts a coroutine that
 * calls Wiggle once per frame until the shared timer runs out. ResetWiggle only clears the flag
 * and does not stop a running shake.
 */
using UnityEngine;
using System.Collections;

public class pcLevelEnd_ObjectWiggle : MonoBehaviour 
{
    [Header("Claneing Shake")]
    float _ShakeAmount = (0.06f);
    float _ShakeDuration =  0.75f;
	float _ShakeInterval = (0.05f);

	float _CurrentShakeTimer =0;
	float _CurrentShakePositionChangeTimer =0;
	bool _Wiggled = false;
	Vector3 _BasePos;
	
	public bool DidWiggle()
    {
        return _Wiggled;
    }

	void Start()
	{
		// Every offset is taken from this position, so the object should not be moved by other
		// code while it shakes.
		_BasePos = transform.position;	
	}
	
	public void TriggerWiggle()
	{
        _Wiggled = true;
		StartCoroutine(WiggleSequence());
	}
	
	public void ResetWiggle()
	{
		_Wiggled = false;
	}
	
	IEnumerator WiggleSequence()
	{
		// The loop has no increment step. Wiggle lowers _CurrentShakeTimer each frame, and the
		// loop ends once the timer is no longer above zero.
		for (_CurrentShakeTimer = _ShakeDuration; _CurrentShakeTimer > 0; )
		{
			Wiggle();		
			yield return null;
		}
	}
	
	void Wiggle()
	{
		_CurrentShakeTimer -= Time.deltaTime;
		if (_CurrentShakeTimer < 0)
		{
            // When the timer goes below zero, the object snaps back to its base position.
            transform.position = _BasePos;
			return;
		}
		
		_CurrentShakePositionChangeTimer -= Time.deltaTime;
		
		// A new offset is picked only every _ShakeInterval seconds, which is 0.05 s, or about
		// every third frame at 60 fps. Each offset stays within plus or minus 0.06 on X and Z.
		if (_CurrentShakePositionChangeTimer <= 0)
		{
			_CurrentShakePositionChangeTimer = _ShakeInterval;
			
			float rndX= UnityEngine.Random.Range(-_ShakeAmount, _ShakeAmount);
			float rndZ = UnityEngine.Random.Range(-_ShakeAmount, _ShakeAmount);
			
			transform.position = _BasePos + new Vector3(rndX, 0, rndZ);
		}
	}
}
