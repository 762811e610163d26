// Stand-in for UnityEngine.UIElements: src only imports the namespace, so it holds nothing but a placeholder that makes it exist.
namespace UnityEngine.UIElements
{
	internal static class NamespacePlaceholder { }
}
