// Stand-in for the plug-in imported as namespace LANTEDEX, written from what the scripts call. Not the plug-in's code.
// The scripts only import the namespace (AdsManager.cs) and use nothing from it. A namespace reaches
// another assembly only through a type in it, so it holds one internal placeholder type.
namespace LANTEDEX
{
    /// <summary>Placeholder that makes the namespace exist for `using LANTEDEX;`. Nothing uses it.</summary>
    internal static class NamespaceStandIn { }
}
