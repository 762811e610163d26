// Stand-in for UnityEngine (physics module).
namespace UnityEngine
{
	public static class Physics
	{
		internal static void Simulate(float inStep) { }
		internal static void ResetState() { }
	}

	public struct LayerMask { }
	public struct RaycastHit { }
	public class Collider : Component { }
	public class Rigidbody : Component { }
}
