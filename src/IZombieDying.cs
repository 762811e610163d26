/*
 * An event-system handler that is told which pcZombie is dying.
 */
using UnityEngine.EventSystems;

public interface IZombieDying : IEventSystemHandler
{
	void OnZombieDying(pcZombie inZombie);
}
