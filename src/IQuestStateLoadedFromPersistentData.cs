/*
 * An event-system handler that is told of a quest whose state was loaded from persistent data.
 */
using UnityEngine.EventSystems;

public interface IQuestStateLoadedFromPersistentData : IEventSystemHandler
{
	void OnQuestStateLoaded(pcQuest inQuest);
}
