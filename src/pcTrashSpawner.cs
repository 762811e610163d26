using UnityEngine;
using EZObjectPools;
using System.Collections;

/// <summary>
/// Drops trash piles from a pool at random points in a square around this object.
/// </summary>
public class pcTrashSpawner : MonoBehaviour
{
	//CONSTANT:

	//PUBLIC:
	public GameObject[]		_TrashPrefabs				= null;

	public float			_SpawnRadius				= 4.0f;
	public Vector2			_SpawnFrequency				= new Vector2 ( 5.0f, 10.0f );
	private Vector3			_SpawnHeight				= Vector3.one;

	[Header ( "Initial Spawn" )]
	public int				_NumberToSpawn				= 5;
	public bool				_OnlySpawnOnStart			= true;
	private float			_SpawnInterval				= 0.3f;

	public LayerMask		_SpawnMask					= 1;

	public EZObjectPool		_TrashPool					= null;

	//PRIVATE:
	private float			_Clock						= 0.0f;
	private float			_CurrentSpawnTime			= 0.0f;

	//--------------------------------------------------
	void Start ( )
	{
		//first spawn!
		RandomSpawnTime ();
		// A random start on the clock spreads out the first timed spawn across spawners.
		_Clock				= Random.Range ( 0.0f, _CurrentSpawnTime );

		//do initial spawn
		StartCoroutine ( InitialSpawn () );
	}

	//--------------------------------------------------
	void Update ( )
	{
		//if we are not only spawning on start, update the clock
		if ( _OnlySpawnOnStart == false )
		{
			//accumulate time
			_Clock			+= Time.deltaTime;

			//if we are past the spawn time, spawn some trash
			if ( _Clock > _CurrentSpawnTime )
			{
				// SpawnTrash resets the clock but keeps the same spawn time, so later spawns
				// repeat at that fixed period.
				SpawnTrash ();
			}
		}
	}

	// Each time it is called it chooses a random spawn time
	//--------------------------------------------------
	void RandomSpawnTime ()
	{
		_CurrentSpawnTime		= Random.Range ( _SpawnFrequency.x, _SpawnFrequency.y );
	}

	//--------------------------------------------------
	void SpawnTrash ()
	{
		//reset the clock
		_Clock				= 0.0f;

		//random location of trash pile
		GameObject obj					= null;
		Vector3 spawnPos				= transform.position;
		// Offsets span a square of side 2 * _SpawnRadius, not a circle.
		spawnPos						+= Vector3.forward * Random.Range ( -_SpawnRadius, _SpawnRadius );
		spawnPos						+= Vector3.right * Random.Range ( -_SpawnRadius, _SpawnRadius );
		spawnPos						+= _SpawnHeight;
		
		// Fails silently when the pool has no free object.
		_TrashPool.TryGetNextObject ( spawnPos, Quaternion.identity, out obj );
	}

	//--------------------------------------------------
	bool CheckIfInTrashZone ( Vector3 pos )
	{
		bool inZone					= true;
		Collider[] hitCols			= new Collider[10];
		Physics.OverlapSphereNonAlloc ( pos, 0.5f, hitCols );

		for ( int i = 0; i < hitCols.Length; i++ )
		{
			if ( hitCols[i] != null )
			{
				if ( ((1 << hitCols[i].gameObject.layer) & _SpawnMask) != 0 )
				{
					inZone				= false;
				}
			}
		}

		return inZone;
	}

	//--------------------------------------------------
	IEnumerator InitialSpawn ()
	{
		// The height grows by 0.5 each spawn, so with the defaults piles start at 1, 1.5, 2, 2.5
		// and 3 units up, and that stays for later timed spawns.
		for ( int spawnCount = 0; spawnCount < _NumberToSpawn; spawnCount++ )
		{
			SpawnTrash ();

			//increment spawn pile so it doesn't spawn haywire and falls on top of each other..? could also just make them bounce less

			//when settings time set
			_SpawnHeight	+= Vector3.up * 0.5f;

			//how long between spawns
			yield return new WaitForSeconds ( _SpawnInterval );
		}
	}
}
