/*
 * An event-system handler that is given the name of a config setting that changed.
 */
using UnityEngine.EventSystems;

public interface IConfigSettingChanged : IEventSystemHandler
{
	void OnConfigSettingChanged(string inSetting);
}
