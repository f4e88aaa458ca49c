// Stand-in for the UnityEngine.Timeline, UnityEngine.Rendering and UnityEngine.Windows namespaces, written from
// what the scripts call. Not Unity's code. The scripts only import them (MediaPlayerManager.cs: Timeline and Windows;
// UpdateRolePanel.cs: Rendering) and use nothing from them. A namespace reaches another assembly only through a type
// in it, so each holds one internal placeholder type. UnityEngine.Windows deliberately has no Input or File type:
// MediaPlayerManager also imports UnityEngine and System, and such names would clash.
namespace UnityEngine.Timeline
{
    /// <summary>Placeholder that makes the namespace exist for `using UnityEngine.Timeline;`. Nothing uses it.</summary>
    internal static class NamespaceStandIn { }
}

namespace UnityEngine.Rendering
{
    /// <summary>Placeholder that makes the namespace exist for `using UnityEngine.Rendering;`. Nothing uses it.</summary>
    internal static class NamespaceStandIn { }
}

namespace UnityEngine.Windows
{
    /// <summary>Placeholder that makes the namespace exist for `using UnityEngine.Windows;`. Nothing uses it.</summary>
    internal static class NamespaceStandIn { }
}
