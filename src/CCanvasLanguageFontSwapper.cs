/*
 * On Awake, unless _DoSwap is off, passes this object and _IgnoreList to pcFontSwapLibrary to swap
 * fonts.
 */
using System.Collections.Generic;
using UnityEngine;

public class CCanvasLanguageFontSwapper : MonoBehaviour
{
	public	bool	_DoSwap = true;
	public	List< GameObject >	_IgnoreList;

	private void Awake()
	{
		if( !_DoSwap )
			return;

		pcFontSwapLibrary.SwapForObject( gameObject, _IgnoreList );
	}
}
