/*
 * Penalises and launches the player the first time they enter this trigger while level logic can
 * update; ResetHit rearms it for the next run.
 */
using UnityEngine;

public class pcNewYorkStreet_CrazyTaxiHitBox : MonoBehaviour
{
	bool _HitPlayer = false;
	public PC.CAudioClipList _SmackNoiseSFX;

	private void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player") && !_HitPlayer && pcLevelMonoBehaviorUpdateManager.CanLevelLogicUpdate())
		{
			_SmackNoiseSFX.Play();
			pcLevelPenaltySystem.Instance.IncurPenalty();
			_HitPlayer = true;
			other.attachedRigidbody.GetComponent<pcPlayer_Mover_ECM2>().TakeDamageAndLaunch();
		}
	}
	public void ResetHit()
	{
		_HitPlayer = false;
	}
}
