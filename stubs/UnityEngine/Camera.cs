// Stand-in for UnityEngine (core module): Camera.
namespace UnityEngine
{
	public class Camera : Behaviour { }
}
