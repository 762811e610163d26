/*
 * Localizes every Text, TextMeshProUGUI and TextMeshPro under this object one time, once
 * pcTextPreparer and pcLocalizer are both ready. Awake disables each enabled TextAnimator below
 * the object, records it, and then tries DoPrepare. If the services are not ready yet, Update
 * calls DoPrepare again every frame. DoPrepare can swap fonts first. It then runs each text that
 * is not under an _IgnoreList entry through Prepare with the localization group, and applies the
 * Arabic multiline fix to TextMesh Pro texts. Last, it re-enables the recorded animators and
 * disables this component.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Febucci.UI;

public class CCanvasTextPreparer : MonoBehaviour
{
	public	string	_LocalizationGroup;
	public	bool						_AlsoSwapFonts = true;
	public	List< GameObject >	_IgnoreList;


	[Header("Arabic support")]
	public	bool	_DoArabicMultilineFix = true;


	[Header("Debug Logging")]
	public	bool	_DebugLog = false;

	protected	List< TextAnimator >		_FrozenTextAnimators = new List< TextAnimator >();
	protected	bool				_HasPrepared;
	
	/// <summary>
	/// Returns true when inObj is an ignore-list entry or has one among its ancestors, and skips
	/// null entries. For example, with "panel" in the list, "panel/row/label" walks up from label
	/// to row and then to panel, and matches.
	/// </summary>
	protected	bool	ShouldIgnored( GameObject inObj )
	{
		foreach( GameObject go in _IgnoreList )
		{
			if( go == null )
				continue;
			
			if( inObj == go )
				return	true;
			
			// The walk starts at the parent because the object itself was already compared just
			// above.
			GameObject	p = ( inObj.transform.parent ? inObj.transform.parent.gameObject : null );
			while( p != null )
			{
				if( p == go )
					return	true;
				
				p = ( p.transform.parent ? p.transform.parent.gameObject : null );
			}
		}

		return	false;
	}
	
	protected void	Awake()
	{
		foreach( TextAnimator a in K.Unity.GetChildComponentRecursiveAll< TextAnimator >( gameObject ) )
		{
			if( a.enabled )
			{
				a.enabled = false;
				_FrozenTextAnimators.Add( a );
			}
		}
		
		DoPrepare();
	}

	void	Update()
	{
		DoPrepare();
	}
	
	public	void	DoPrepare()
	{
		// Nothing happens until both services exist. After one run, _HasPrepared makes every later
		// call a no-op, including calls from outside.
		if( _HasPrepared || ( pcTextPreparer.sInstance == null ) || !pcLocalizer.IsReady() )
			return;
		
		if( _DebugLog )
			Debug.Log( "CanvasTextPreparer Doing " + K.Unity.GetHierarchicalName( gameObject ) );
		
		_HasPrepared = true;
		bool	isArabic = pcLocalizer.Instance.IsArabic();
		
		if( _AlsoSwapFonts )
			pcFontSwapLibrary.SwapForObject( gameObject, _IgnoreList );

		// An empty group falls back to the object's name. It is stored in the field, so later
		// reads see the same group.
		if( string.IsNullOrEmpty( _LocalizationGroup ) )
			_LocalizationGroup = gameObject.name;

		List< Text >	ts = K.Unity.GetChildComponentRecursiveAll< Text >( gameObject );

		Text	t = GetComponent< Text >();
		if( t )
			ts.Add( t );

		foreach( Text u in ts )
		{
			if( _DebugLog )
				Debug.Log( "CanvasTextPreparer: Checking [" + u.text + "]" );

			if( ShouldIgnored( u.gameObject ) )
			{
				if( _DebugLog )
					Debug.Log( "> Skipping, is ignored!" );
				
				continue;
			}

			u.text = pcTextPreparer.Get().Prepare( u.text, _LocalizationGroup );
			if( _DebugLog )
				Debug.Log( "> Prepared to: " + u.text );
		}

		List< TextMeshProUGUI >	ts2 = K.Unity.GetChildComponentRecursiveAll< TextMeshProUGUI >( gameObject );

		TextMeshProUGUI	t2 = GetComponent< TextMeshProUGUI >();
		if( t2 )
			ts2.Add( t2 );
		
		foreach( TextMeshProUGUI u in ts2 )
		{
			if( _DebugLog )
				Debug.Log( "CanvasTextPreparer: Checking [" + u.text + "]" );

			if( ShouldIgnored( u.gameObject ) )
			{
				if( _DebugLog )
					Debug.Log( "> Skipping, is ignored!" );
				
				continue;
			}
			
			u.text = pcTextPreparer.Get().Prepare( u.text, _LocalizationGroup );
			
			// The Arabic fix is applied only to TextMesh Pro texts; legacy Text gets only Prepare.
			if( isArabic && _DoArabicMultilineFix )
				pcTextPreparer.AdjustArabicMultilineText( u );
			
			if( _DebugLog )
				Debug.Log( "> Prepared to: " + u.text );
		}

		// GetComponentsInChildren also returns this object's own component, and by default it
		// skips inactive children.
		TextMeshPro[]	ts3 = gameObject.GetComponentsInChildren<TextMeshPro>();
		foreach( TextMeshPro u in ts3 )
		{
			if( _DebugLog )
				Debug.Log( "CanvasTextPreparer: Checking [" + u.text + "]" );

			if( ShouldIgnored( u.gameObject ) )
			{
				if( _DebugLog )
					Debug.Log( "> Skipping, is ignored!" );
				
				continue;
			}
			u.text = pcTextPreparer.Get().Prepare( u.text, _LocalizationGroup );
			
			if( isArabic && _DoArabicMultilineFix )
				pcTextPreparer.AdjustArabicMultilineText( u );
			
			if( _DebugLog )
				Debug.Log( "> Prepared to: " + u.text );
		}
		
		// Animators are turned back on only after their text has been replaced.
		foreach( TextAnimator a in _FrozenTextAnimators )
		{
			a.enabled = true;
		}
		
		// Disabling the component stops Update, so there are no further per-frame retries.
		base.enabled = false;
	}
}
