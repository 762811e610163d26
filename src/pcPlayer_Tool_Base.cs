/*
 * Base class for the player's tools. It holds the shared flags `IsActive`, `IsBeingUsed` and
 * `IsBeingUsedSecondary`, and subclasses change them inside the `OnToolDraw`, `OnToolUpdate` and
 * `OnToolHide` hooks. It also lets a tool report unlock state, cleaning progress and a set of
 * upgradable stats. The nested `CUpgradableStatFloat` keeps one value and one cost per level in a
 * list indexed by level number. The stat's current level is not stored on the stat itself: it is
 * read from and written to `pcPersistentData` under the stat's `_ID`.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class pcPlayer_Tool_Base : MonoBehaviour
{
	public string _Name = "";
	public Sprite _DisplaySprite;
	public Color _ProgressBarColor = Color.white;
	public float _UseSpeedMul = 1f;

	public bool IsBeingUsed { get; protected set; }
	public bool IsBeingUsedSecondary { get; protected set; }

	public bool UseShouldBeToggle
	{
		// Reads the config key on every access and passes false as the fallback, so a change in
		// config takes effect the next time it is read.
		get { return pcConfig.Instance.GetBool( "GAME.UseButtonIsToggle", false ); }
	}

	public string NameLocalized
	{
		// The lookup key is "Tools_" plus `_Name`, so a `_Name` of "Sprayer" looks up
		// "Tools_Sprayer".
		get { return pcCutsceneLinesLibrary.Instance.GetFirstLine( "Tools_" + _Name ); }
	}

	/// <summary>
	/// By default every tool counts as unlocked; tools that must be earned override this.
	/// </summary>
	public virtual bool IsUnlocked() { return true; }
	public virtual void UnlockPermanently() { }

	public virtual float GetSystemCleanedAmount() { return 0f; }
	public virtual bool GetIsSystemFullyCleaned() { return false; }

	public bool IsActive { get; protected set; }

	[HeaderAttribute( "Juice" )]
	public PC.CAudioClipList _DrawSFX;


	protected Vector3 GetLookForward()
	{
		return Camera.main.transform.forward;
	}

	public virtual void OnToolDraw()
	{
		IsActive = true;

		// The draw sound is skipped during the first two seconds after a level loads, so tools
		// drawn at startup stay silent.
		if( _DrawSFX != null && Time.timeSinceLevelLoad > 2f )
		{
			_DrawSFX.Play();
		}
	}

	public virtual void OnToolHide()
	{
		// Hiding clears both use flags too, so a hidden tool never reports that it is in use.
		IsActive = false;
		IsBeingUsed = false;
		IsBeingUsedSecondary = false;
	}

	public virtual void OnToolUpdate()
	{
	}

	//
	// Upgrades
	
	public virtual CUpgradableStatFloat[] GetUpgradableStats()
	{
		return new CUpgradableStatFloat[0];
	}

	/// <summary>
	/// A tool with no upgradable stats gets the empty array from the base and so counts as maxed
	/// out.
	/// </summary>
	public bool AreAllStatsMaxedOut()
	{
		var stats = GetUpgradableStats();
		foreach( var stat in stats )
		{
			if( stat.GetLevel() < stat.GetMaxLevel() )
			{
				return false;
			}
		}
		
		return true;
	}

	// For force closing a tool
	public virtual void StopToolUseImmediate()
	{
		IsBeingUsed = false;
		IsBeingUsedSecondary = false;
	}

	/// <summary>
	/// A stat whose level index selects an entry in `_Levels`. Entry 0 is the starting value, and
	/// each later entry's `_UpgradeCost` is the price of reaching that level.
	/// </summary>
	[Serializable]
	public class CUpgradableStatFloat
	{
		[HideInInspector]
		public string _ID = "";

		[Serializable]
		public struct CLevel
		{
			public float _Value;
			public int _UpgradeCost;
		}

		/// <summary>
		/// Starts with one default entry, so before inspector data is set the max level is 0 and
		/// every lookup clamps to that entry.
		/// </summary>
		public List<CLevel> _Levels = new List<CLevel>( new CLevel[]{ new CLevel() } );

		// HACK: Only used for testing sprayer strength improvements
		public int _EditorTestLevel = -1;

		public CUpgradableStatFloat( string inID )
		{
			_ID = inID;
		}

		public float GetValue()
		{
			// When there is no persistent data instance, the stat falls back to level 0.
			int level = pcPersistentData.Instance ? pcPersistentData.Instance._Tools.GetToolStatLevel( _ID, true ) : 0;

			return GetValueAtLevel(level);
		}

		public float GetValueAtLevel( int inLevel )
		{
			// Out-of-range levels are logged and clamped. With 3 entries, level -1 becomes 0 and
			// level 5 becomes 2.
			if( inLevel < 0 )
			{
				Debug.LogError( "CUpgradableStatFloat.Value() - Passed in Level too low: " + inLevel );
				inLevel = 0;
			}	
			else if( inLevel >= _Levels.Count )
			{
				Debug.LogError( "CUpgradableStatFloat.Value() - Passed in Level too high: " + inLevel );
				inLevel = _Levels.Count - 1;
			}

			return _Levels[ inLevel ]._Value;
		}

		public int GetLevel()
		{
			if( !pcPersistentData.Instance )
			{
				return 0;	
			}


			int level = pcPersistentData.Instance._Tools.GetToolStatLevel( _ID, true );

			return level;
		}

		/// <summary>
		/// The highest valid index: 4 entries give a max level of 3.
		/// </summary>
		public int GetMaxLevel()
		{
			return _Levels.Count -1;
		}

		public void SetLevel( int inLevel )
		{
			if( pcPersistentData.Instance )
			{
				pcPersistentData.Instance._Tools.SetToolStatLevel( _ID, inLevel );
			}
		}

		/// <summary>
		/// Does nothing once the stat is at its max level.
		/// </summary>
		public void IncrementLevelIfAllowed()
		{
			int level = GetLevel();
			if( level < _Levels.Count -1 )
				SetLevel( level+1 );
		}

		public bool IsAtMaxLevel()
		{
			return GetLevel() == _Levels.Count -1;
		}

		public int GetCostToUpgrade()
		{
			int level = GetLevel();
			// The cost is the next entry's `_UpgradeCost`; -1 means there is no next level. For
			// example, level 2 of 3 entries returns -1.
			if( level+1 < _Levels.Count )
			{
				CLevel nextLevel = _Levels[ level+1 ];
				return nextLevel._UpgradeCost;
			}

			return -1;
		}
	}
}
