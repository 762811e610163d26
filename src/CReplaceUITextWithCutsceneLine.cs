/*
 * In Awake, fetches the first line for _LineID from pcCutsceneLinesLibrary and puts it on this
 * object's Text and TextMeshProUGUI. It either writes the line directly or, with _PlayTextAnimator
 * set, clears both and hands the line to a TextAnimatorPlayer.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class CReplaceUITextWithCutsceneLine : MonoBehaviour
{
	public	string		_LineID;

	public	bool		_PlayTextAnimator;
	
	private void	Awake()
	{
		string	line = pcCutsceneLinesLibrary.Instance.GetFirstLine( _LineID );
		if( _PlayTextAnimator )
		{
			SwapText( "" );
			// With _PlayTextAnimator set, a TextAnimatorPlayer must be on this same object.
			GetComponent< Febucci.UI.TextAnimatorPlayer >().ShowText( line );
		}
		else
		{
			SwapText( line );
		}
		
		base.enabled = false;		
	}

	void	SwapText( string inText )
	{
		Text	t = GetComponent< Text >();
		if( t )
			t.text = inText;

		TextMeshProUGUI	t2 = GetComponent< TextMeshProUGUI >();
		if( t2 )
		{
			t2.text = inText;
			if( pcLocalizer.Instance.IsArabic() )
				pcTextPreparer.AdjustArabicMultilineText( t2 );
		}
	}
}
