/*
 * Turns this object toward the camera every frame. It either copies the main camera's forward
 * direction or, with _OnlyAxisY, turns only around the world up axis.
 */
using UnityEngine;

public class CCameraFacingPlane : MonoBehaviour 
{
	public bool _OnlyAxisY;
	Camera m_Camera;
	protected Transform _CameraTransform;
	protected Transform _myTranfsorm;

	void Awake () 
	{
		m_Camera = Camera.main;
		_CameraTransform = m_Camera.transform;
		_myTranfsorm = transform;
	}
	void Update () 
	{
		if(_OnlyAxisY)
		{
			// Mirrors the camera position through this object at the object's height, so LookAt
			// turns the forward axis away from the camera, like the full-facing mode.
			Vector3 PointToLookAt = _myTranfsorm.position - (m_Camera.transform.position - _myTranfsorm.position);
			PointToLookAt.y = _myTranfsorm.position.y;			
			_myTranfsorm.LookAt(PointToLookAt,Vector3.up);
		}
		else
			_myTranfsorm.forward = _CameraTransform.forward;
	}
}
