/*
 * Fades a child Volume in while a collider tagged "Player" is inside this object's trigger, and
 * fades it out after the player leaves, each over _FadeTime seconds. Start sets the weight to zero
 * and makes the volume global, so its strength comes only from the weight. With no Volume present,
 * the component disables itself.
 */
using UnityEngine;
using UnityEngine.Rendering;


public class pcPostProcessingZone : pcMonoBehaviour
{
    public float _FadeTime = 1.0f;

	private Volume	_myPostProcVolume;

	protected	bool	_HasPlayer;
	
	void	Start()
	{
		_myPostProcVolume = GetComponentInChildren<Volume>();

		if( _myPostProcVolume == null )
		{
			base.enabled = false;
			return;
		}

		_myPostProcVolume.weight = 0;
		_myPostProcVolume.isGlobal = true;
	}

	public	override	void		pcUpdate()
    {
		if( _HasPlayer && _myPostProcVolume.weight < 1.0f )
		{
			// Example: with _FadeTime 1 at 60 fps, each frame adds about 0.0167, so full weight
			// takes about 60 frames. Clamp01 keeps the weight within 0 to 1.
			_myPostProcVolume.weight = Mathf.Clamp01( _myPostProcVolume.weight + ( Time.deltaTime / _FadeTime ) );
		}
		else
		if( !_HasPlayer && _myPostProcVolume.weight > 0.0f )
		{
			_myPostProcVolume.weight = Mathf.Clamp01( _myPostProcVolume.weight - ( Time.deltaTime / _FadeTime ) );
		}
	}

	public	void	OnTriggerEnter( Collider other )
	{
		// A disabled zone, including one that found no Volume in Start, ignores trigger events.
		if( !base.isActiveAndEnabled )
			return;

		if( other.CompareTag( "Player" ) )
		{
			_HasPlayer = true;
		}
	}
	
	public	void	OnTriggerExit( Collider other )
	{
		if( !base.isActiveAndEnabled )
			return;

		if( other.CompareTag( "Player" ) )
		{
			_HasPlayer = false;
		}
	}
}
