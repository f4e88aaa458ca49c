// Stand-in for Unity's Standard Assets image effects (namespace UnityStandardAssets.ImageEffects), written from what the scripts call. Not the plug-in's code.
// The scripts only import the namespace (LevelGuide2, 4, 5, 6, 9 and 15) and use nothing from it. A namespace reaches
// another assembly only through a type in it, so it holds one internal placeholder type.
namespace UnityStandardAssets.ImageEffects
{
    /// <summary>Placeholder that makes the namespace exist for `using UnityStandardAssets.ImageEffects;`. Nothing uses it.</summary>
    internal static class NamespaceStandIn { }
}
