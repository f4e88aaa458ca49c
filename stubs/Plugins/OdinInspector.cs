// Stand-in for the Odin Inspector plug-in (namespace Sirenix.OdinInspector), written from what the scripts call. Not the plug-in's code.
// The scripts only import the namespace (DamageInfo.cs, HeroSkillInfo.cs, LevelGuide5.cs; no Odin attribute is used) and use nothing from it. A namespace reaches
// another assembly only through a type in it, so it holds one internal placeholder type.
namespace Sirenix.OdinInspector
{
    /// <summary>Placeholder that makes the namespace exist for `using Sirenix.OdinInspector;`. Nothing uses it.</summary>
    internal static class NamespaceStandIn { }
}
