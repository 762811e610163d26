/*
 * Follows a target transform as the dustpan's trigger and gathers small grime spawns into one
 * pooled cluster while the use button is held. Pressing enables the collider. Each touched spawn
 * is hidden and either starts a cluster or grows it. Releasing the button or overgrowing hands the
 * cluster off with the player's forward direction.
 */
using EZObjectPools;
using Rewired;
using UnityEngine;

public class pcDustpan_Hitbox : MonoBehaviour
{
	public EZObjectPool _GatheredClusterPool;

	private pcPlayer _Player;

	public Transform _TransformToFollow;

	private Rigidbody _myRigidbody;

	private Collider _myCollider;

	private Vector3 _VelocityDirection;

	private Player _RewiredPlayer;

	private float _MaxClusterSize = 0.8f;

	private pcGrime_GatheredCluster _GatheredCluster;

	private void Start()
	{
		_Player = Object.FindObjectOfType<pcPlayer>();
		transform.position = _TransformToFollow.position;
		_myRigidbody = GetComponent<Rigidbody>();
		_myCollider = GetComponent<Collider>();
		_RewiredPlayer = pcEngineObject.DefaultRewiredPlayer;
		_myCollider.enabled = false;
		gameObject.SetActive(value: false);
	}

	private void OnTriggerEnter(Collider other)
	{
		pcGrime_LittleSpawn littleSpawn = other.GetComponent<pcGrime_LittleSpawn>();
		if (littleSpawn)
		{
			if (_GatheredCluster == null)
			{
				// The first spawn starts a cluster at scale 0.2, one unit above the follow point.
				_GatheredClusterPool.TryGetNextObject(_TransformToFollow.position + Vector3.up, Quaternion.identity, out var clusterObject);
				clusterObject.transform.localScale = Vector3.one * 0.2f;
				_GatheredCluster = clusterObject.GetComponent<pcGrime_GatheredCluster>();
			}
			else
			{
				// Each later spawn adds 0.01 to the scale, so roughly sixty more are needed to
				// pass the 0.8 limit and end the cluster on its own.
				_GatheredCluster.transform.localScale += Vector3.one * 0.01f;
				if (_GatheredCluster.transform.localScale.x > _MaxClusterSize)
				{
					EndClustering();
				}
			}
			littleSpawn.gameObject.SetActive(value: false);
		}
	}

	private void FixedUpdate()
	{
		Vector3 toTarget = _TransformToFollow.position - transform.position;
		_VelocityDirection = Vector3.Lerp(_VelocityDirection, toTarget, 1f - Mathf.Pow(0.1f, Time.deltaTime));
		_myRigidbody.MovePosition(_TransformToFollow.position);
	}

	private void Update()
	{
		PositionGatheredCluster();
		if (_RewiredPlayer.GetButtonDown("Use Tool"))
		{
			_myCollider.enabled = true;
		}
		if (_RewiredPlayer.GetButtonUp("Use Tool"))
		{
			EndClustering();
		}
	}

	/// <summary>
	/// Clearing the reference makes the next spawn start a new cluster, and the collider stays off
	/// until the button is pressed again.
	/// </summary>
	private void EndClustering()
	{
		if (_GatheredCluster != null)
		{
			_GatheredCluster.EnterRealMode(_Player.transform.forward);
			_GatheredCluster = null;
		}
		_myCollider.enabled = false;
	}

	private void PositionGatheredCluster()
	{
		if (_GatheredCluster != null)
		{
			// Raises the cluster by half its X scale plus 0.1, so it grows upward from the follow
			// point rather than into it.
			_GatheredCluster.transform.position = _TransformToFollow.position + Vector3.up * (_GatheredCluster.transform.localScale.x * 0.5f) + Vector3.up * 0.1f;
		}
	}
}
