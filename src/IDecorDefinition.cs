using UnityEngine;

/// <summary>
/// A hat or skin that can be bought or equipped, identified by its lower-case asset name.
/// </summary>
public interface IDecorDefinition
{
	string GetDecorID();
	EDecorType GetDecorType();
	Sprite GetPreviewSprite();
	int GetCost();
}
