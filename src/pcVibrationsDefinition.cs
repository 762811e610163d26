/*
 * Asset data for two motors, each with a curve rising linearly from 0 to 1 by default and a
 * multiplier, plus an ID, an enable flag, a duration and a reuse option.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "PC/Vibrations Definition", order = 1)]
public class pcVibrationsDefinition : ScriptableObject
{
	public string		_ID;
	public bool			_Enabled					= true;

	[Header("First Motor")]
	public AnimationCurve _FirstCurve				= AnimationCurve.Linear(0, 0, 1, 1);
	public float		_FirstMultiplier			= 1.0f;
	[Header("Second Moto")]
	public bool			_SecondUseFirstValues;
	public AnimationCurve _SecondCurve				= AnimationCurve.Linear(0, 0, 1, 1);
	public float		_SecondMultiplier			= 1.0f;

	public float		_Duration					= 1.0f;
}
