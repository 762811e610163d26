/*
 * Rock-throwing tool. On an "Action" release, when no cooldown is running, it takes a rock from a
 * pool built around `_RockPrefab`, places it at the template's position and launches it with a
 * random spin. `_ThrowDelay` sets the minimum time between throws.
 */
using UnityEngine;
using Rewired;

public class pcPlayer_Tool_Rock : pcPlayer_Tool_Base
{
	public GameObject _RockPrefab;
	public int _RockPoolSize = 100;

	public float _ThrowForwardSpeed = 3f;
	public float _ThrowUpSpeed = 1f;
	public float _ThrowDelay = 0.1f;
	private float _NextThrowTimer;

	protected PC.CGameObjectStaticPool _RocksPool;

	public PC.CAudioClipList _ThrowSFX;

	void Awake()
	{
		// The template is a scene object whose position serves as the throw origin; it is hidden
		// here and never thrown itself.
		_RockPrefab.gameObject.SetActive( false );
		// The pool holds `_RockPoolSize` rocks, with `ReUseSpawned` set both in the call and on
		// the field.
		_RocksPool = PC.CGameObjectStaticPool.AddPoolToGameObject( this.gameObject, _RockPrefab, _RockPoolSize, true, true, PC.CGameObjectStaticPool.EFullBehvior.ReUseSpawned );
		_RocksPool._FullBehavior = PC.CGameObjectStaticPool.EFullBehvior.ReUseSpawned;
	}

	public override void OnToolUpdate()
	{
		base.OnToolUpdate();

		if( _NextThrowTimer > 0f )
		{
			_NextThrowTimer -= Time.deltaTime;
		}
		else if( pcEngineObject.DefaultRewiredPlayer.GetButtonUp("Action") )
		{
			ThrowRock();
			_NextThrowTimer = _ThrowDelay;
		}
	}

	private void ThrowRock()
	{
		GameObject newRock = _RocksPool.SpawnInactive( _RockPrefab.transform.position, Quaternion.identity );
		// Positioned before activation so the rock is enabled already in place.
		newRock.transform.position = _RockPrefab.transform.position;
		newRock.gameObject.SetActive(true);

		Rigidbody rb = newRock.GetComponent<Rigidbody>();
		rb.angularVelocity = UnityEngine.Random.insideUnitSphere;
		// Same launch formula as the hands' throw: forward speed along the camera's view plus
		// upward speed along this transform's up.
		rb.velocity = GetLookForward() * _ThrowForwardSpeed + this.transform.up * _ThrowUpSpeed;

		_ThrowSFX.Play();
	}
}
