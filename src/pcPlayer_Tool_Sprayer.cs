/*
 * Spray tool that fires pooled cleaning blobs. In hold mode the tool is in use while "Use Tool" is
 * held; in toggle mode each release flips it. While in use it spawns blobs at a rate set by the
 * `_BlobsPerSecond` stat, at a speed scaled by the `_Strength` stat with random variance, and
 * keeps its spray effect and sound running. Unlocking reads and writes `pcPersistentData`, and
 * cleaning progress is read from `pcSprayerSystem`.
 */
using UnityEngine;
using Rewired;

public class pcPlayer_Tool_Sprayer : pcPlayer_Tool_Base
{
	public GameObject _EquippedMesh;

	[HeaderAttribute( "Upgradable Stats" )]
	public CUpgradableStatFloat _Strength = new CUpgradableStatFloat("Sprayer_Strength");
	public CUpgradableStatFloat _BlobsPerSecond = new CUpgradableStatFloat("Sprayer_BlobsPerSecond");

	[HeaderAttribute( "Spray Blobs" )]
	public GameObject _BlobPrefab;
	public int _MaxBlobCount = 256;
	private PC.CGameObjectStaticPool _BlobPool;

	[HeaderAttribute( "Spraying" )]
	public Transform _SpraySpawnPos;

	public float _InitialSpeed = 5f;
	public float _InitialSpeedVariance = 0.2f;
	public float _SidewaysVariance = 0.1f;

	private float _NextBlobSpawnTimer;

	[HeaderAttribute( "Juice" )]
	public PC.CAudioSourceChild _SpraySFX;
	public ParticleSystem _SprayingVFX;
	public bool _UseBlobSFXInsteadOfSpraySFX;
	public PC.CAudioClipList _SpawnBlobSFX;
	public float _SpawnBlobSFXCoolDown = 0.25f;
	private float _LastSpawnBlobSFXTime;

	public override bool IsUnlocked()
	{
		// The debug flag unlocks the tool whatever the saved state says.
		return pcDebugSettings_CU.EditorUnlockAllTools || pcPersistentData.Instance._Tools._SprayerUnlocked;
	}

	public override void UnlockPermanently()
	{
		pcPersistentData.Instance._Tools._SprayerUnlocked = true;
	}

	public override float GetSystemCleanedAmount()
	{
		return pcSprayerSystem.Instance.CleanedAmount;
	}

	public override bool GetIsSystemFullyCleaned()
	{
		return pcSprayerSystem.Instance.IsCleanedFully;
	}

	public override CUpgradableStatFloat[] GetUpgradableStats()
	{
		// This order is what `AreAllStatsMaxedOut` and any other caller iterate over.
		return new CUpgradableStatFloat[] { _Strength, _BlobsPerSecond };
	}

	void Awake()
	{
		// The template is hidden only when it sits under this tool as a scene object.
		if( _BlobPrefab.transform.parent == transform )
			_BlobPrefab.SetActive(false);
		
		// The pool lives on a new child object named BlobPool, which holds up to `_MaxBlobCount`
		// blobs.
		GameObject poolObject = new GameObject( "BlobPool" );
		poolObject.transform.SetParent( this.transform );
		_BlobPool = PC.CGameObjectStaticPool.AddPoolToGameObject( poolObject, _BlobPrefab, _MaxBlobCount, true, true, PC.CGameObjectStaticPool.EFullBehvior.ReUseSpawned );

		if(_SpraySFX != null)
			_SpraySFX.Create( gameObject, "SpraySFX" );

        if ( _EquippedMesh )
            _EquippedMesh.gameObject.SetActive(false);
	}

	public override void OnToolDraw()
	{
		base.OnToolDraw();

        if ( _EquippedMesh )
            _EquippedMesh.gameObject.SetActive(true);
	}

	public override void OnToolUpdate()
    {
        base.OnToolUpdate();

		// Toggle mode flips on each release; hold mode follows the button state every frame.
		if( UseShouldBeToggle )
		{
			if( pcEngineObject.DefaultRewiredPlayer.GetButtonUp("Use Tool") )
				IsBeingUsed = !IsBeingUsed;
		}
		else
		{
			IsBeingUsed = pcEngineObject.DefaultRewiredPlayer.GetButton("Use Tool");
		}

		if( IsBeingUsed )
		{
			// The timer runs only while the tool is in use, and at most one blob spawns per frame.
			// At 20 blobs per second the interval is 0.05 s, so frame rates below 20 fps cap the
			// rate.
			_NextBlobSpawnTimer -= Time.deltaTime;
			if( _NextBlobSpawnTimer <= 0f )
			{
				SpawnBlob();
				_NextBlobSpawnTimer = 1f / _BlobsPerSecond.GetValue();
			}

			if( _SprayingVFX && !_SprayingVFX.isPlaying )
			{
				_SprayingVFX.Play();
			}

			// The looping spray sound plays only when per-blob sounds are not chosen instead.
			if( !_UseBlobSFXInsteadOfSpraySFX && !_SpraySFX.IsPlaying() )
			{
				_SpraySFX.Play();
			}
		}
		else
		{
			if( _SprayingVFX && _SprayingVFX.isPlaying )
			{
				_SprayingVFX.Stop();
			}

			if( _SpraySFX.IsPlaying() )
			{
				_SpraySFX.Stop();
			}
		}
    }

	public override void OnToolHide()
	{
		base.OnToolHide();

		if( _SprayingVFX && _SprayingVFX.isPlaying )
			_SprayingVFX.Stop();
		
		if( _SpraySFX != null && _SpraySFX.IsPlaying() )
			_SpraySFX.Stop();

        if ( _EquippedMesh )
            _EquippedMesh.gameObject.SetActive(false);
	}

	private void SpawnBlob()
	{
		GameObject blob = _BlobPool.SpawnInactive();
		blob.transform.position = _SpraySpawnPos.transform.position;
		blob.SetActive(true);
		Rigidbody blobRB = blob.GetComponent<Rigidbody>();

		// With `_InitialSpeed` 5, a strength of 2 and a variance of 0.2, speed falls between 8 and
		// 12.
		float speed = _InitialSpeed * _Strength.GetValue();
		if( _InitialSpeedVariance > 0f )
		{
			speed *= 1f + UnityEngine.Random.Range( -_InitialSpeedVariance, _InitialSpeedVariance );
		}

		blobRB.velocity = speed * _SpraySpawnPos.forward;
		blobRB.angularVelocity = Vector3.zero;

		if( _SidewaysVariance > 0f )
		{
			// The spread is proportional to speed: at speed 10 and variance 0.1, each of the right
			// and up axes adds up to ±1.
			blobRB.velocity += _SpraySpawnPos.transform.right * speed * UnityEngine.Random.Range( -_SidewaysVariance, _SidewaysVariance ) +
							      _SpraySpawnPos.transform.up * speed * UnityEngine.Random.Range( -_SidewaysVariance, _SidewaysVariance );
		}

		if( _UseBlobSFXInsteadOfSpraySFX )
		{
			// Throttles the per-blob sound: with a 0.25 s cooldown it plays at most about 4 times
			// per second.
			if( Time.time - _LastSpawnBlobSFXTime > _SpawnBlobSFXCoolDown )
			{
				_LastSpawnBlobSFXTime = Time.time;
				_SpawnBlobSFX.Play();
			}
		}
	}

	/// <summary>
	/// Unlike `OnToolHide`, this leaves the equipped mesh and `IsActive` untouched and only stops
	/// an ongoing spray.
	/// </summary>
	public override void StopToolUseImmediate()
	{
		if( IsBeingUsed )
		{
			IsBeingUsed = false;

			if( _SprayingVFX && _SprayingVFX.isPlaying )
				_SprayingVFX.Stop();

			if( _SpraySFX.IsPlaying() )
				_SpraySFX.Stop();
		}
	}
}
