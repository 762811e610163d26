/*
 * An event-system handler that is told which pcWettable got soaked.
 */
using UnityEngine.EventSystems;

public interface ISomethingGotSoaked : IEventSystemHandler
{
	void OnSomethingGotSoaked(pcWettable inWettable);
}
