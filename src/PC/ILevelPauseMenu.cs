using UnityEngine.EventSystems;

namespace PC
{
	public interface ILevelPauseMenu : IEventSystemHandler
	{
		/// <summary>
		/// True when the pause menu is shown, false when it is hidden.
		/// </summary>
		void OnLevelPauseMenu(bool inIsShowing);
	}
}
