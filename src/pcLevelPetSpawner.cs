using UnityEngine;
using PC;

/// <summary>
/// Spawns the pet prefab once at level start, beside the player.
/// </summary>
public class pcLevelPetSpawner : MonoBehaviour
{
	[Header ( "Pets" )]
	public bool _ShouldSpawnPet = true;

	//PUBLIC:
	public GameObject		_PetPrefab		= null;
	
	// Use this for initialization
	void Start ( )
	{
		if ( _PetPrefab == null )
			return;

		//check level def if we should spawn
		if ( pcLevelSettings.Instance && pcLevelSettings.Instance._LevelDefinition && pcLevelSettings.Instance._LevelDefinition._AllowPet == false )
			return;

		//editor setting
		if ( pcDebugSettings_CU.EditorSpawnPet )
		{
			//always spawn pet
			Spawn();
		}
		//config setting for game
		else if ( _ShouldSpawnPet && pcEngineObject.Instance.EnableUpdateA && pcEngineObject.IsNewGamePlus && pcConfig.Instance.GetBool ( "GAME.EnablePet", false ) )
		{
			Spawn ();
		}
	}

	private void Spawn ()
	{
		GameObject player			= GameObject.FindGameObjectWithTag ( "Player" );
		Vector3 spawnPos			= player ? player.transform.position : Vector3.zero;
		// Places the pet 2.5 units above the player and one unit forward; with no player it spawns
		// at (0, 3.5, 0).
		spawnPos					+= Vector3.up * 2.5f + (player ? player.transform.forward : Vector3.zero);

		//spawn it
		GameObject petGO			= Instantiate ( _PetPrefab, spawnPos, Quaternion.identity ) as GameObject;
	}
}
