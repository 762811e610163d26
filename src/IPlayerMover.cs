/*
 * Something that moves the player and can take an impact force vector.
 */
using UnityEngine;

public interface IPlayerMover
{
	void ApplyImpactForce(Vector3 inForce);
}
