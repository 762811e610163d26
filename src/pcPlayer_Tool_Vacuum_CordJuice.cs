/*
 * Animates a cord built from the child segments of _CoordContainer. The container's z rotation
 * sways harder as the player moves faster. Pulses also travel along the segments, enlarging the
 * segment under each pulse and its two neighbours on each side. A pulse is added when the vacuum
 * sends MsgVacuumSwalledRB, or every frame a sprayer on the same GameObject is in use, throttled
 * by _MinPulseDelay. Each pulse is a progress value from 0 to 1, advanced in UpdatePulse and
 * dropped once it passes 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class pcPlayer_Tool_Vacuum_CordJuice : MonoBehaviour
{
	public Transform _CoordContainer;
	pcPlayer_MoverBase _PlayerMover;
	pcPlayer_Tool_Sprayer _mySprayer;


	[Header( "Sway" )]
	public bool _SwayEnable = true;
	public float _Sway_RangeNegative = -10;
	public float _Sway_RangePositive = 30;
	public float _Sway_Speed = 1;

	Vector3 _Sway_BaseRot;
	float _Sway_CurrentMag;

	[Header( "Segment Pulse" )]
	public bool _PulseEnable = true;
	public float _PulseSpeed = 1;
	public float _PulseScaleMagnitude = 2;
	public bool _PulseReverseDirection;
	public float _MinPulseDelay = 0.2f;

	/// <summary>
	/// Read from the first segment at Start and written to every segment each frame, so segments
	/// that start with different scales are not kept.
	/// </summary>
	Vector3 _SegmnetScaleBase = Vector3.one;
	/// <summary>
	/// One entry per travelling pulse, holding its progress from 0 to 1 along the segments.
	/// </summary>
	List<float> _Pulses = new List<float>();
	List<Transform> _PulseSegments = new List<Transform>();

	float _LastPulseTime = 0;

	[Header( "Sprayer" )]
	public bool _EnableSprayerPulse = true;

	void Start()
	{
		_Sway_BaseRot = _CoordContainer.localRotation.eulerAngles;
		_PlayerMover = GetComponentInParent<pcPlayer_MoverBase>();
		_mySprayer = GetComponent<pcPlayer_Tool_Sprayer>();

		// Children are added last to first, so index 0 is the last child; the reverse option puts
		// them back in hierarchy order.
		for( int i = _CoordContainer.childCount - 1; i >= 0; --i )
		{
			_PulseSegments.Add( _CoordContainer.GetChild( i ) );
		}
		if( _PulseReverseDirection )
		{
			_PulseSegments.Reverse();
		}

		// Needs at least one child segment, or this index throws.
		_SegmnetScaleBase = _PulseSegments[0].localScale;
	}

	void Update()
	{
		UpdateSway();
		UpdatePulse();

		// While the sprayer is in use, a pulse is requested every frame, and AddPulse's throttle
		// spaces them out; with 0.2 s that is at most five per second.
		if( _EnableSprayerPulse && _mySprayer && _mySprayer.IsBeingUsed )
		{
			AddPulse();
		}
	}


	#region Message ( vacuum Juice )

	//-------------------------------------------------------------
	//-------------------------------------------------------------
	// Message (vacuum Juice)
	//-------------------------------------------------------------
	//-------------------------------------------------------------

	public void MsgVacuumSwalledRB( Rigidbody inRB )
	{
		AddPulse();
	}
	#endregion


	//-------------------------------------------------------------
	//-------------------------------------------------------------
	// Sway
	//-------------------------------------------------------------
	//-------------------------------------------------------------
	#region Sway

	void UpdateSway()
	{
		if( !_SwayEnable )
			return;

		// The player's speed as a fraction of walk speed, clamped; speed 2 with walk speed 4 gives
		// 0.5. Lerping by deltaTime eases the sway magnitude toward this value instead of snapping
		// to it.
		float itemForce = Mathf.Clamp01( _PlayerMover.CurrentVelocity.magnitude / _PlayerMover._WalkSpeed );
		_Sway_CurrentMag = Mathf.Lerp( _Sway_CurrentMag, itemForce, Time.deltaTime );

		// Oscillates between 0 and 1 with a period of 2 / _Sway_Speed seconds. Scaling by the
		// magnitude means that at rest alpha is 0 and the cord sits at base plus
		// _Sway_RangeNegative (for example -10 degrees), not at the base angle.
		float alpha = ( Mathf.Sin( Time.time * Mathf.PI * _Sway_Speed ) + 1 ) / 2;
		alpha *= _Sway_CurrentMag;
		float newRot = Mathf.Lerp( _Sway_BaseRot.z + _Sway_RangeNegative, _Sway_BaseRot.z + _Sway_RangePositive, alpha );

		_CoordContainer.localRotation = Quaternion.Euler( _Sway_BaseRot.x, _Sway_BaseRot.y, newRot );
	}
	#endregion


	//-------------------------------------------------------------
	//-------------------------------------------------------------
	// Segment Pulse
	//-------------------------------------------------------------
	//-------------------------------------------------------------
	#region Segment Pulse

	public void AddPulse()
	{
		// A negative delay turns the throttle off.
		if( _MinPulseDelay < 0 || Time.time - _LastPulseTime >= _MinPulseDelay )
		{
			_LastPulseTime = Time.time;
			_Pulses.Add( 0 );
		}
	}

	void UpdatePulse()
	{
		if( !_PulseEnable )
		{
			return;
		}

		// Everything resets to base first; each live pulse then overwrites the segments it covers.
		for( int i = 0; i < _PulseSegments.Count; ++i )
		{
			_PulseSegments[i].localScale = _SegmnetScaleBase;
		}

		// With magnitude 2, the neighbours at plus or minus 1 get 2 + (1 - 2) * 0.66 = 1.34x, and
		// those at plus or minus 2 get 1.67x.
		Vector3 scaleBase_1 = _SegmnetScaleBase * Mathf.Lerp( _PulseScaleMagnitude, 1, 0.33f * 2 );
		Vector3 scaleBase_2 = _SegmnetScaleBase * Mathf.Lerp( _PulseScaleMagnitude, 1, 0.33f );

		// Walks backwards so RemoveAt does not shift unvisited entries. Where pulses overlap, the
		// one visited last, which is the oldest, sets the shared segments.
		for( int i = _Pulses.Count - 1; i >= 0; --i )
		{
			_Pulses[i] += Time.deltaTime * _PulseSpeed;

			if( _Pulses[i] > 1 )
			{
				_Pulses.RemoveAt( i );
				continue;
			}

			// Progress maps to the nearest segment; with 10 segments, progress 0.46 gives index 5,
			// and progress near 1 would give 10, which is clamped to 9.
			int myIndex = Mathf.Clamp( Mathf.RoundToInt( _Pulses[i] * _PulseSegments.Count ), 0, _PulseSegments.Count - 1 );




			_PulseSegments[myIndex].localScale = _SegmnetScaleBase * _PulseScaleMagnitude;
			if( myIndex + 1 < _PulseSegments.Count )
			{
				_PulseSegments[myIndex + 1].localScale = scaleBase_1;
			}
			if( myIndex - 1 >= 0 )
			{
				_PulseSegments[myIndex - 1].localScale = scaleBase_1;
			}

			if( myIndex + 2 < _PulseSegments.Count )
			{
				_PulseSegments[myIndex + 2].localScale = scaleBase_2;
			}
			if( myIndex - 2 >= 0 )
			{
				_PulseSegments[myIndex - 2].localScale = scaleBase_2;
			}
		}
	}
	#endregion
}
