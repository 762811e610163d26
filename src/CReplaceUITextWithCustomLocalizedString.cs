/*
 * Once pcTextPreparer and pcLocalizer are ready, runs _Key through Prepare with _LocGroup and
 * writes the result to this object's Text and/or TextMeshProUGUI, then disables itself. Update
 * retries every frame until then. The Arabic fix is applied only to the TextMesh Pro text.
 */
using UnityEngine;
using TMPro;

public class CReplaceUITextWithCustomLocalizedString : MonoBehaviour
{
	public	string			_LocGroup;
	
	[Multiline]
	public	string			_Key;

	protected	bool		_HasPrepared;
	
	void	Update()
	{
		if( _HasPrepared || ( pcTextPreparer.sInstance == null ) || !pcLocalizer.IsReady() )
			return;
		
		_HasPrepared = true;

		string	str = pcTextPreparer.sInstance.Prepare( _Key, _LocGroup );

		UnityEngine.UI.Text	t = GetComponent< UnityEngine.UI.Text >();
		if( t )
			t.text = str;

		TextMeshProUGUI	t2 = GetComponent< TextMeshProUGUI >();
		if( t2 )
		{
			t2.text = str;
			if( pcLocalizer.Instance.IsArabic() )
				pcTextPreparer.AdjustArabicMultilineText( t2 );
		}

		base.enabled = false;
	}
}
