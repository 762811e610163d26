/*
 * An event-system handler, with no arguments, that is called as a level ends.
 */
using UnityEngine.EventSystems;

public interface ILevelEndingEvent : IEventSystemHandler
{
	void OnLevelEnding();
}
