/*
 * An event-system handler that is told which pcShatterable_Base is shattering.
 */
using UnityEngine.EventSystems;

public interface IShatterableShattering : IEventSystemHandler
{
	void OnShatterableShattering(pcShatterable_Base inShatterable);
}
