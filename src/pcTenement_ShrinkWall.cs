/*
 * Every pcUpdate, shrinks the wall to 0.2 of its base local y scale while the player's x plus 0.25
 * (0.5 with _ExtraFudge) is beyond the wall's x. It also lowers the wall and enlarges the
 * collider, and restores all three otherwise. Start must run first.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class pcTenement_ShrinkWall : pcMonoBehaviour
{
	public bool _ExtraFudge;

	private GameObject _PlayerGO;
	
	private Vector3 _BasePos;
	private Vector3 _BaseScale;

	private BoxCollider _BoxCol;
	private Vector3 _BoxColBaseSize;
	void Start ()
	{
		_BaseScale = transform.localScale;
		_BasePos = transform.localPosition;
		_BoxCol = GetComponent<BoxCollider>();
		if(_BoxCol){
			_BoxColBaseSize = _BoxCol.size;
		}

		_PlayerGO = GameObject.FindGameObjectWithTag("Player");

	}

	public override void pcUpdate ()
	{
		float mShrinkAmount = 0.2f;
		float _LocalFudge = 0.25f + (_ExtraFudge ? .25f : 0f);
		
		bool mgoalShrunk = _PlayerGO.transform.position.x + _LocalFudge > transform.position.x;

		transform.localScale = new Vector3(
			_BaseScale.x,
			_BaseScale.y * (mgoalShrunk ? mShrinkAmount : 1f),
			_BaseScale.z);
		
		transform.localPosition = new Vector3(
			_BasePos.x,
			_BasePos.y - (mgoalShrunk ? _BaseScale.y * (1f - mShrinkAmount) / 2f : 0),
			_BasePos.z);
		
		if(_BoxCol){
			_BoxCol.size =  new Vector3(
				_BoxColBaseSize.x,
				_BoxColBaseSize.y / (mgoalShrunk ? mShrinkAmount : 1f),
				_BoxColBaseSize.z);;
		}
	}
}
