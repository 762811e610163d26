/*
 * On Awake, parents this object under _Parent. It can first move the object to the parent's world
 * position, or run its scale through the parent's transform.
 */
using UnityEngine;

public class CAttachToGameObjectOnAwake : MonoBehaviour 
{
	public GameObject _Parent;
	public bool _ResetLocalPositionToZero;
	public bool _ApplyParentScale;
	void Awake()
	{
		if(_Parent)
		{
			if(_ResetLocalPositionToZero)
			{
				transform.position = _Parent.transform.position;
			}
			if(_ApplyParentScale)
			{
				Transform t = transform;
				Transform pT = _Parent.transform;
				t.localScale = pT.localToWorldMatrix.MultiplyVector(t.localScale);
			}
			transform.SetParent(_Parent.transform);
		}
	}
}
