/*
 * An event-system handler, with no arguments, for a change of user display info.
 */
using UnityEngine.EventSystems;

public interface IXboxOneUserDisplayInfoChangedChanged : IEventSystemHandler
{
	void OnXboxOneUserDisplayInfoChangedChanged();
}
