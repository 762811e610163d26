/*
 * Scatters copies of _TrashPrefab around the spawner once it starts. Start launches InitialSpawn,
 * which calls SpawnTrash _NumberToSpawn times and pauses _SpawnInterval seconds after each call.
 * SpawnTrash picks separate random X and Z offsets within _SpawnRadius of the spawner and
 * instantiates the prefab there with no rotation.
 */
using System.Collections;
using UnityEngine;

public class pcTrashSpawnerSimple : MonoBehaviour
{
	//CONSTANT:

	//PUBLIC:
	public GameObject[]		_TrashPrefabs				= null;
	public GameObject		_TrashPrefab				= null;

	/// <summary>
	/// Each axis offset is drawn on its own from [-0.05, 0.05], so spawns land in a 0.1 by 0.1
	/// square around the spawner.
	/// </summary>
	private float			_SpawnRadius				= 0.05f;
	public Vector2			_SpawnFrequency				= new Vector2 ( 5.0f, 10.0f );
	private Vector3			_SpawnHeight				= Vector3.one;

	[Header ( "Initial Spawn" )]
	public int				_NumberToSpawn				= 5;
	public bool				_OnlySpawnOnStart			= true;
	/// <summary>
	/// With the default five spawns, the fifth comes 4 × 0.05 = 0.2 seconds after the first.
	/// </summary>
	private float			_SpawnInterval				= 0.05f;

	public LayerMask		_SpawnMask					= 1;

	//PRIVATE:
	private float			_Clock						= 0.0f;
	private float			_CurrentSpawnTime			= 0.0f;


	//--------------------------------------------------
	void Start ( )
	{
		//do initial spawn
		StartCoroutine ( InitialSpawn () );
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
		Vector3 spawnPos				= transform.position;
		spawnPos						+= Vector3.forward * Random.Range ( -_SpawnRadius, _SpawnRadius );
		spawnPos						+= Vector3.right * Random.Range ( -_SpawnRadius, _SpawnRadius );

		Instantiate ( _TrashPrefab, spawnPos, Quaternion.identity );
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
				// Layer 3, for example, gives bit 8; any hit on a masked layer makes the result
				// false.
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
		// A zero or negative count spawns nothing.
		for ( int spawnCount = 0; spawnCount < _NumberToSpawn; spawnCount++ )
		{
			SpawnTrash ();

			//how long between spawns
			yield return new WaitForSeconds ( _SpawnInterval );
		}
	}
}
