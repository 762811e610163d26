/*
 * Holds reward settings only: an amount, plus whether to grant it on success and on failure.
 */
using PC;
using UnityEngine;

public class pcQuest_RewardCrowputation : MonoBehaviour
{
	public bool _AwardOnFailure;

	public int _RewardCrowputation = 10;

	public bool _AwardOnSuccess = true;
}
