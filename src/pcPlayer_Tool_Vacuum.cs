/*
 * Runs the vacuum tool. When it is drawn, it turns on the suction object and sends range and
 * strength to the suction zone; when it is hidden, it turns everything off again. Each update
 * turns the "Use Tool" and "Secondary" buttons into the IsBeingUsed and IsBeingUsedSecondary
 * flags, in either toggle or hold mode. A mouse click whose ray hits a pcCollectionBin starts
 * secondary use instead of primary. OnSwallowRB and OnEjectRB play the swallow particles, push
 * back their stop time, and notify listeners through SendMessage and pcEventSystem.
 */
using UnityEngine;
using Rewired;
using PC;
using PC.CleaningUp;
using UnityEngine.EventSystems;

public class pcPlayer_Tool_Vacuum : pcPlayer_Tool_Base
{
	[Header( "Upgradable Stats" )]
	public pcPlayer_Tool_Base.CUpgradableStatFloat _Capacity = new pcPlayer_Tool_Base.CUpgradableStatFloat("Vacuum_Capacity");
	public pcPlayer_Tool_Base.CUpgradableStatFloat _Strength = new pcPlayer_Tool_Base.CUpgradableStatFloat("Vacuum_Strength");
	public pcPlayer_Tool_Base.CUpgradableStatFloat _Range = new pcPlayer_Tool_Base.CUpgradableStatFloat("Vacuum_Range");


	public GameObject _EquippedMesh;
	public GameObject _BagMesh;
	public GameObject _VacuumSuction;
	public pcVacuum_SuctionZone _mySuctionZone;
	Vector3 _SuctionZoneBaseScale;

	/// <summary>
	/// Set when secondary use was started by clicking a collection bin. While it is true, the
	/// Secondary-button block at the end of OnToolUpdate is skipped, so holding or releasing
	/// Secondary cannot clear that use.
	/// </summary>
	bool _SecondaryClickedOnTrashcan;

	public override bool IsUnlocked()
	{
		// Reports unlocked whatever pcPersistentData holds; UnlockPermanently only writes the
		// persisted flag.
		return true;
	}
	public override void UnlockPermanently()
	{
		pcPersistentData.Instance._Tools._VacuumUnlocked = true;
	}



	public override float GetSystemCleanedAmount()
	{
		// Cleaning progress for this tool comes from pcTrashSystem, not from any state kept here.
		return pcTrashSystem.Instance.CleanedAmount;
	}

	public override bool GetIsSystemFullyCleaned()
	{
		return pcTrashSystem.Instance.IsCleanedFully;
	}

	public override pcPlayer_Tool_Base.CUpgradableStatFloat[] GetUpgradableStats()
	{
		return new pcPlayer_Tool_Base.CUpgradableStatFloat[] { _Capacity, _Strength, _Range };
	}

	void Awake()
	{
		// The meshes start hidden and appear only when OnToolDraw runs.
		if( _EquippedMesh )
		{
			_EquippedMesh.gameObject.SetActive( false );
		}
		if( _BagMesh )
		{
			_BagMesh.gameObject.SetActive( false );
		}

	}

	public override void OnToolDraw()
	{
		base.OnToolDraw();

		_VacuumSuction.SetActive( true );
		// Range and strength are read only at draw time, so an upgrade bought while the tool is
		// out takes effect on the next draw. Strength is truncated to an int, so 3.7 allows 3
		// suckables.
		_mySuctionZone.SetRange( _Range.GetValue() );
		_mySuctionZone.SetMaxSuckables( (int) _Strength.GetValue() );

		if( _EquippedMesh )
		{
			_EquippedMesh.gameObject.SetActive( true );
		}
		if( _BagMesh )
		{
			_BagMesh.gameObject.SetActive( true );
		}

		_SwallowVFX.Stop();
	}

	public override void OnToolHide()
	{
		base.OnToolHide();

		_VacuumSuction.SetActive( false );
		if( _EquippedMesh )
		{
			_EquippedMesh.gameObject.SetActive( false );
		}
		if( _BagMesh )
		{
			_BagMesh.gameObject.SetActive( false );
		}

		_SwallowVFX.Stop();

		// Clears every use flag so a redrawn tool starts idle, including a bin-started secondary
		// use.
		IsBeingUsed = false;
		IsBeingUsedSecondary = false;
		_SecondaryClickedOnTrashcan = false;
	}



	public float _SwallowVFX_TurnOffDelay = 1;
	/// <summary>
	/// Starts at -1, so Time.time is already past it and any playing swallow VFX stops on the first
	/// update unless a swallow or eject has set a later time.
	/// </summary>
	float _SwallowVFX_TurnOffTime = -1;


	public override void OnToolUpdate()
	{
		base.OnToolUpdate();

		if( _SwallowVFX.isPlaying && Time.time > _SwallowVFX_TurnOffTime )
		{
			_SwallowVFX.Stop();
		}



		// Toggle mode acts on release. A release while either use is active ends both; otherwise a
		// release over a bin starts secondary use, and any other release starts primary use. Both
		// flags are false here, so each negation sets its flag to true.
		if( UseShouldBeToggle )
		{
			if( pcEngineObject.DefaultRewiredPlayer.GetButtonUp( "Use Tool" ) )
			{
				if( IsBeingUsed || IsBeingUsedSecondary )
				{
					IsBeingUsed = false;
					IsBeingUsedSecondary = false;
					_SecondaryClickedOnTrashcan = false;
				}
				else
				{
					if( HasClickedOnTrashcan( false ) )
					{
						IsBeingUsedSecondary = !IsBeingUsedSecondary;
						_SecondaryClickedOnTrashcan = true;
					}
					else
					{
						IsBeingUsed = !IsBeingUsed;

						_SecondaryClickedOnTrashcan = false;
					}
				}

			}
		}
		else
		{
			// Hold mode: a press over a bin starts secondary use, any other press starts primary
			// use, and a release ends both.
			if( pcEngineObject.DefaultRewiredPlayer.GetButtonDown( "Use Tool" ) )
			{
				if( HasClickedOnTrashcan( true ) )
				{
					IsBeingUsedSecondary = true;
					IsBeingUsed = false;
					_SecondaryClickedOnTrashcan = true;
				}
				else
				{
					IsBeingUsed = true;

					IsBeingUsedSecondary = false;
					_SecondaryClickedOnTrashcan = false;
				}
			}
			if( pcEngineObject.DefaultRewiredPlayer.GetButtonUp( "Use Tool" ) )
			{
				IsBeingUsedSecondary = false;
				IsBeingUsed = false;
				_SecondaryClickedOnTrashcan = false;
			}
		}


		// The Secondary button drives secondary use only when it was not started from a bin and
		// primary use is off; active primary use forces secondary off each frame.
		if( !_SecondaryClickedOnTrashcan )
		{
			if( !IsBeingUsed )
			{
				if( UseShouldBeToggle )
				{
					if( pcEngineObject.DefaultRewiredPlayer.GetButtonUp( "Secondary" ) )
					{
						IsBeingUsedSecondary = !IsBeingUsedSecondary;
					}
				}
				else
				{
					// In hold mode, secondary use follows the button state every frame.
					IsBeingUsedSecondary = pcEngineObject.DefaultRewiredPlayer.GetButton( "Secondary" );
				}
			}
			else
			{
				IsBeingUsedSecondary = false;
			}
		}
	}





	/// <summary>
	/// One hit buffer shared by all instances; RaycastNonAlloc drops any hits past 128.
	/// </summary>
	static RaycastHit[] sRaycastHits = new RaycastHit[128];
	/// <summary>
	/// inCheckDown picks whether a press or a release of any of the three mouse buttons this frame
	/// counts. The ray goes from the main camera through the cursor for up to 1000 units. Only the
	/// hit collider's own GameObject is checked for a pcCollectionBin, not its parents.
	/// </summary>
	bool HasClickedOnTrashcan( bool inCheckDown )
	{
		if( ( inCheckDown && ( Input.GetMouseButtonDown( 0 ) || Input.GetMouseButtonDown( 1 ) || Input.GetMouseButtonDown( 2 ) ) )
			|| ( !inCheckDown && ( Input.GetMouseButtonUp( 0 ) || Input.GetMouseButtonUp( 1 ) || Input.GetMouseButtonUp( 2 ) ) ) )
		{
			int hits = Physics.RaycastNonAlloc( Camera.main.ScreenPointToRay( Input.mousePosition ), sRaycastHits, 1000 );

			for( int i = 0; i < hits && i < sRaycastHits.Length; ++i )
			{
				if( sRaycastHits[i].collider.gameObject.GetComponent<pcCollectionBin>() != null )
				{
					return true;
				}
			}
		}

		return false;
	}


	#region Interface

	public override void StopToolUseImmediate()
	{
		// Unlike OnToolHide, this leaves the suction object, the meshes and
		// _SecondaryClickedOnTrashcan as they are.
		base.StopToolUseImmediate();

		if( _SwallowVFX.isPlaying )
		{
			_SwallowVFX.Stop();
		}

		IsBeingUsed = false;
		IsBeingUsedSecondary = false;
	}

	/// <summary>
	/// Handlers registered with pcEventSystem for IEvents receive every swallow and eject.
	/// </summary>
	public interface IEvents : IEventSystemHandler
	{
		void OnVacuumSwallowedRB( Rigidbody inRB );
		void OnVacuumEjectedRB( Rigidbody inRB );
	}

	public void OnSwallowRB( Rigidbody inRB )
	{
		// Reaches components on this GameObject by method name;
		// pcPlayer_Tool_Vacuum_CordJuice.MsgVacuumSwalledRB matches this exact spelling and pulses
		// the cord. DontRequireReceiver avoids an error when nothing listens.
		SendMessage( "MsgVacuumSwalledRB", inRB, SendMessageOptions.DontRequireReceiver );

		if( !_SwallowVFX.isPlaying )
			_SwallowVFX.Play();

		// Each swallow extends the stop time; with a delay of 1, swallows at t=5 and t=5.6 keep
		// the VFX running until t=6.6.
		_SwallowVFX_TurnOffTime = Time.time + _SwallowVFX_TurnOffDelay;


		pcEventSystem.Execute<IEvents>( ( i, d ) => i.OnVacuumSwallowedRB( inRB ) );
	}

	public void OnEjectRB( Rigidbody inRB )
	{
		SendMessage( "MsgEjectRB", inRB, SendMessageOptions.DontRequireReceiver );


		if( !_SwallowVFX.isPlaying )
			_SwallowVFX.Play();

		// Ejects reuse the swallow particles and the same turn-off timer.
		_SwallowVFX_TurnOffTime = Time.time + _SwallowVFX_TurnOffDelay;

		pcEventSystem.Execute<IEvents>( ( i, d ) => i.OnVacuumEjectedRB( inRB ) );
	}

	#endregion


	#region Juice
	[Header( "Juice" )]
	public ParticleSystem _SwallowVFX;
	#endregion
}
