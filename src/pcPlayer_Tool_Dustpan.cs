/*
 * Shows the dustpan hitbox while drawn and hides it when put away; the hitbox reads input itself.
 */
using UnityEngine;

public class pcPlayer_Tool_Dustpan : pcPlayer_Tool_Base
{
	public GameObject _DustpanHitbox;

	public override void OnToolDraw()
	{
		base.OnToolDraw();
		_DustpanHitbox.SetActive(value: true);
	}

	public override void OnToolHide()
	{
		base.OnToolHide();
		_DustpanHitbox.SetActive(value: false);
	}

	public override void OnToolUpdate()
	{
		base.OnToolUpdate();
	}
}
