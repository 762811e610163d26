/*
 * Holds inspector settings for an editor gizmo marker: shape, wireframe flag, size, color, upward
 * offset, and a movement style with its range and speed. The settings can live in a shared asset
 * made from the create menu, or inline in _AltDefinition as its header text describes.
 */
using UnityEngine;
using PC;

public class CEditorSpecialObjectGizmo : MonoBehaviour
{
	[System.Serializable]
	public enum EShape
	{
		Sphere,
		Cube
	};

	[System.Serializable]
	public enum EMovement
	{
		Static, 
		UpDown, 
		Circle
	};

	[System.Serializable]
	public class CDefinition
	{
		public EShape			_Shape;
		public bool				_IsWireframe;
		public float			_Size = 0.25f;
		public Color			_Color = Color.yellow;

		[Header("Position and movement")]
		public float			_UpOffset = 1.0f;
		public EMovement		_Movement = EMovement.UpDown;
		public float			_MovementRange = 1.0f;
		public float			_Speed = 1.0f;
	};

	public CEditorSpecialObjectGizmo_Definition _DefinitionObject;

	public float _UpOffest;

	[Header("Below is used if no Definition ScriptableObject set")]
	public CDefinition					_AltDefinition;
}

[CreateAssetMenu(fileName = "pcEditorGizmo_", menuName = "PC/Editor Special Gizmo Def", order = 1)]
public class CEditorSpecialObjectGizmo_Definition : ScriptableObject
{
	public CEditorSpecialObjectGizmo.CDefinition _Definition;
}
