/*
 * Broom tool that shows and sizes its hitbox when drawn and forwards each tool update to it.
 */
using UnityEngine;

public class pcPlayer_Tool_Broom : pcPlayer_Tool_Base
{
	[Header("Upgradable Stats")]
	public CUpgradableStatFloat _Size = new CUpgradableStatFloat("Broom_Size");

	public float _StrenghNonUpgradable = 2.5f;

	public pcBroom_Hitbox _BroomHitbox;

	private Vector3 _BroomHitboxBaseScale;

	/// <summary>
	/// Always available, though UnlockPermanently still records the flag.
	/// </summary>
	public override bool IsUnlocked()
	{
		return true;
	}

	public override void UnlockPermanently()
	{
		pcPersistentData.Instance._Tools._BroomUnlocked = true;
	}

	public override float GetSystemCleanedAmount()
	{
		return pcGrimeSystem.Instance.CleanedAmount;
	}

	public override bool GetIsSystemFullyCleaned()
	{
		return pcGrimeSystem.Instance.IsCleanedFully;
	}

	public override CUpgradableStatFloat[] GetUpgradableStats()
	{
		return new CUpgradableStatFloat[1] { _Size };
	}

	protected void Awake()
	{
		_BroomHitboxBaseScale = _BroomHitbox.transform.localScale;
	}

	public override void OnToolDraw()
	{
		base.OnToolDraw();
		// Starts from the cached base scale so repeated draws do not compound; only the width
		// follows the size stat, so a value of 1.5 makes the hitbox 1.5 times wider.
		Vector3 localScale = _BroomHitboxBaseScale;
		localScale.x *= _Size.GetValue();
		_BroomHitbox.transform.localScale = localScale;
		_BroomHitbox.gameObject.SetActive(value: true);
	}

	public override void OnToolHide()
	{
		base.OnToolHide();
		_BroomHitbox.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Called by the hitbox from player input.
	/// </summary>
	public void SetIsBeingUsed(bool inIsIt)
	{
		IsBeingUsed = inIsIt;
	}

	public override void OnToolUpdate()
	{
		base.OnToolUpdate();
		// Input handling lives in the hitbox's ToolUpdate.
		_BroomHitbox.ToolUpdate();
	}
}
