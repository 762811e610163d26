// Stand-in for UnityEngine (audio module).
namespace UnityEngine
{
	public sealed class AudioClip : Object { }
}
