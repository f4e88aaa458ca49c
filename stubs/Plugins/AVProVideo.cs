// Stand-in for the AVPro Video plug-in (namespace RenderHeads.Media.AVProVideo), written from what the scripts call. Not the plug-in's code.
// The scripts only import the namespace (MediaPlayerManager.cs; its player code was removed) and use nothing from it. A namespace reaches
// another assembly only through a type in it, so it holds one internal placeholder type.
namespace RenderHeads.Media.AVProVideo
{
    /// <summary>Placeholder that makes the namespace exist for `using RenderHeads.Media.AVProVideo;`. Nothing uses it.</summary>
    internal static class NamespaceStandIn { }
}
