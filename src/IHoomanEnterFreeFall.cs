/*
 * An event-system handler that is told which pcHooman has entered free fall.
 */
using UnityEngine.EventSystems;

public interface IHoomanEnterFreeFall : IEventSystemHandler
{
	void OnHoomanEnterFreefall(pcHooman inHooman);
}
