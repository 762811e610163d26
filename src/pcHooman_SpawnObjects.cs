/*
 * Spawns random prefabs one unit above the character and flings them outward when the pcHooman on
 * the same object reports panic or the object gets pooped on, as the condition flags allow. An
 * optional 3D sound plays after spawning.
 */
using UnityEngine;
using PC;

public class pcHooman_SpawnObjects : MonoBehaviour
{
	public bool _IsEnabled = true;
	
	public GameObject[] _Prefabs;

	public int _SpawnCountMin = 1;
	public int _SpawnCountMax = 1;

	[Header("Condition")]

	public bool _OnPanic;

	public bool _OnlyOnce = true;

	public bool _OnPooped = true;

	[Header("Apply Force")]

	public float _OutwardForce = 1f;
	public float _Torque = 45;

	[Header("Juice")]

	public CAudioClipList _SFX;

	void DoStuff()
	{
		// With _OnlyOnce set, the component disables itself on first use, and later calls find
		// isActiveAndEnabled false and return.
		if ( _OnlyOnce )
		{
			if (!isActiveAndEnabled)
			{
				return;
			}

			enabled = false;
		}

		int spawnCount = Random.Range(_SpawnCountMin, _SpawnCountMax);

		for ( int i = 0; i < spawnCount; i++ )
		{
			GameObject newGO = Instantiate(K.Utils.ArrayRandomElement(_Prefabs));

			newGO.transform.position = transform.position + Vector3.up;

			Rigidbody newGoRB = newGO.GetComponent<Rigidbody>();
			if ( newGoRB )
			{
				// A random horizontal direction is tilted 45 degrees upward by adding up and
				// normalizing. Both the force and the torque use this direction.
				Vector3 dir1 = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up) * Vector3.right;
				dir1 = dir1 + Vector3.up;
				dir1.Normalize();
				newGoRB.AddForce(dir1 * _OutwardForce, ForceMode.Impulse);
				newGoRB.AddTorque(dir1 * _Torque, ForceMode.Impulse);
			}
		}

		// juice
		if (_SFX != null )
		{
			_SFX.Play3D(transform.position);
		}
	}

	public void MsgHoomanStartedPanic()
	{
		if ( !_IsEnabled )
		{
			return;
		}

		if ( _OnPanic )
		{
			DoStuff();
		}
	}

	public void MsgGotPoopedOn()
	{
		if (!_IsEnabled)
		{
			return;
		}

		if ( _OnPooped )
		{
			DoStuff();
		}
	}
}
