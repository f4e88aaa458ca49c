// Stand-in for the UI-related core types of UnityEngine (CanvasGroup, TextAnchor), written from what the
// game's scripts call. Not Unity's code: it only makes the scripts run here.
namespace UnityEngine
{
    /// <summary>Where a Text's lines sit in its rectangle.</summary>
    public enum TextAnchor
    {
        UpperLeft, UpperCenter, UpperRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        LowerLeft, LowerCenter, LowerRight
    }

    /// <summary>Fades a UI branch (alpha) and lets clicks through to it or not (blocksRaycasts). Panels hide
    /// themselves with alpha 0 and blocksRaycasts false while staying active: the buttons below a group that
    /// does not block raycasts cannot be clicked (see UI.Button.Click).</summary>
    public class CanvasGroup : Behaviour
    {
        float alphaValue = 1f;
        public float alpha { get => alphaValue; set => alphaValue = Mathf.Clamp01(value); }
        public bool blocksRaycasts = true;

        /// <summary>False when an enabled CanvasGroup on the object or one of its parents does not block raycasts
        /// (the pointer goes through that branch).</summary>
        internal static bool RaycastsReach(GameObject go)
        {
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.blocksRaycasts) return false;
            return true;
        }
    }
}
