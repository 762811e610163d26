/*
 * Places the camera on the far side of the player from a pivot, _OffsetZ out horizontally and
 * _OffsetY up, looking one unit above the player. The position is recomputed in both Update and
 * FixedUpdate.
 */
using UnityEngine;

public class pcCorporateBathroom_SpinnyCamera : MonoBehaviour
{
	public float _OffsetZ = 10f;

	public float _OffsetY = 10f;

	public Transform _Pivot;

	private GameObject _PlayerGO;

	private void Start()
	{
		_PlayerGO = GameObject.FindGameObjectWithTag("Player");
	}

	private void Update()
	{
		this.UpdatePosition();
	}

	private void FixedUpdate()
	{
		this.UpdatePosition();
	}

	private void UpdatePosition()
	{
		Vector3 pivotToPlayer = _PlayerGO.transform.position - _Pivot.position;
		// Zeroing y before normalizing keeps the offset horizontal whatever the height difference
		// between player and pivot.
		pivotToPlayer.y = 0f;
		pivotToPlayer.Normalize();
		transform.position = _PlayerGO.transform.position + pivotToPlayer * _OffsetZ + Vector3.up * _OffsetY;
		transform.LookAt(_PlayerGO.transform.position + Vector3.up);
	}
}
