/*
 * An event-system handler that is told whether the player's hat, skin or both changed.
 */
using UnityEngine.EventSystems;

public interface ICurrentPlayerDecorChanged : IEventSystemHandler
{
	void OnPlayerDecorChanged(bool inHatChanged, bool inSkinChanged);
}
