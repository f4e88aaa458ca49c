// Stand-in for the highlighter plug-in imported as namespace Highlighters, written from what the scripts call. Not the plug-in's code.
// The scripts only import the namespace (MakeGuide.cs) and use nothing from it. A namespace reaches
// another assembly only through a type in it, so it holds one internal placeholder type.
namespace Highlighters
{
    /// <summary>Placeholder that makes the namespace exist for `using Highlighters;`. Nothing uses it.</summary>
    internal static class NamespaceStandIn { }
}
