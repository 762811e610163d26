/*
 * On its inherited start or end condition, applies the same kinematic and gravity settings to each
 * listed Rigidbody.
 */
using UnityEngine;


/// <summary>
/// 
/// Change a Rigidbody
/// 
/// </summary>
public class pcCutscene_Callback_ChangeRigidbody : pcCutscene_Callback_Base {

	[Header("Target")]
	public Rigidbody[]		_Rigidbodies;
	public bool				_SetKinematicTo = true;
	public bool				_SetGravityTo = true;

	protected override void Callback()
	{
		for (int i = 0; i < _Rigidbodies.Length; i++)
		{
			// Empty array slots are skipped instead of throwing.
			if (_Rigidbodies[i])
			{
				_Rigidbodies[i].isKinematic = _SetKinematicTo;
				_Rigidbodies[i].useGravity = _SetGravityTo;
			}
		}
	}

}
