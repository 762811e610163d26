/*
 * An event-system handler for a quest that starts, changes state or becomes unhidden.
 */
using UnityEngine.EventSystems;

public interface IQuestStateChanged : IEventSystemHandler
{
	void OnQuestStarted(pcQuest inQuest);
	void OnQuestStateChanged(pcQuest inQuest);
	void OnQuestUnhidden(pcQuest inQuest);
}
