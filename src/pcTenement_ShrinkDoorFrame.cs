/*
 * Squashes a door frame vertically while the player is past it along world x, and hides linked
 * objects at the same time. Each pcUpdate compares the player's x plus a fudge margin with the
 * frame's x. Scale, collider and visibility are written only when that result flips. Start must
 * run first to capture the base scale, the collider size and the Player-tagged object.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class pcTenement_ShrinkDoorFrame : pcMonoBehaviour
{
	public float _DefaultFudge = 0.25f;
	public float _ShrinkAmount = 0.23f;
	public bool _ExtraFudge;
	public GameObject[] _ObjsToDisappear;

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

	private bool _LastShrunk = false;
	
	
	public override void pcUpdate ()
	{
		float mShrinkAmount = _ShrinkAmount;
		// Example: _DefaultFudge 0.25 with _ExtraFudge set gives 0.5, so the frame shrinks once
		// the player is within 0.5 units short of it.
		float _LocalFudge = _DefaultFudge + (_ExtraFudge ? .25f : 0f);
		
		bool mgoalShrunk = _PlayerGO.transform.position.x + _LocalFudge > transform.position.x;

		// _LastShrunk starts false, so nothing is written until the player is first past the
		// frame.
		if(_LastShrunk == mgoalShrunk){
			return;
		}

		_LastShrunk = mgoalShrunk;

		for(int i = 0;i<_ObjsToDisappear.Length;i++){
			if(_ObjsToDisappear[i]){
				_ObjsToDisappear[i].SetActive(!mgoalShrunk);
			}
		}

		transform.localScale = new Vector3(
			_BaseScale.x,
			_BaseScale.y * (mgoalShrunk ? mShrinkAmount : 1f),
			_BaseScale.z);
		
		if(_BoxCol){
			// Collider y is divided by the factor the scale is multiplied by, which keeps its
			// world height; with 0.23 the local size becomes about 4.35 times larger.
			_BoxCol.size =  new Vector3(
				_BoxColBaseSize.x,
				_BoxColBaseSize.y / (mgoalShrunk ? mShrinkAmount : 1f),
				_BoxColBaseSize.z);;
		}
	}
}
