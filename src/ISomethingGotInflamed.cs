/*
 * An event-system handler that is told which pcFlammable got inflamed.
 */
using UnityEngine.EventSystems;

public interface ISomethingGotInflamed : IEventSystemHandler
{
	void OnSomethingGotInflamed(pcFlammable inFlammable);
}
