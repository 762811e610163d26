/// <summary>
/// An object that fades while it hides the player from the camera; the camera marks the faders whose colliders it hit.
/// </summary>
public interface IFadeObjectWhenBlockingPlayerView
{
	ref int[] GetColliderInstanceIDs();
	void SetIsObstructed(bool inIsIt);
}
