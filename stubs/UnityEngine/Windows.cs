// Stand-in for UnityEngine.Windows (Windows-only file and crypto helpers): src only imports the namespace and uses none of it.
namespace UnityEngine.Windows
{
	// The anchor makes the namespace exist without adding a name to lookups (an accessible File or Directory here would clash with System.IO).
	internal static class NamespaceAnchor { }
}
