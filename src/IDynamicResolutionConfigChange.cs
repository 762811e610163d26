/*
 * An event-system handler, with no data, for a change to the dynamic resolution config.
 */
using UnityEngine.EventSystems;

public interface IDynamicResolutionConfigChange : IEventSystemHandler
{
	void OnDynamicResolutionConfigChange();
}
