/// <summary>
/// Receives an inflamation amount together with the pcFlammable that sent it.
/// </summary>
public interface IFlammableReceiver
{
	void AddInflamation(float inAmount, pcFlammable inSource);
}
