// Stand-in for UnityEngine.EventSystems (EventSystem, pointer event data, the drag handler interfaces),
// written from what the game's scripts call. Not Unity's code: it only makes the scripts run here.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components (they are MonoBehaviours, so GetComponent/AddComponent find them).</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>The scene's UI input hub. There is no pointer geometry here: a pointer is "over the UI" in the
    /// frame in which the host clicked a UI element with it (UI.Button.Click, UI.Toggle.Click use pointer 0).</summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem currentSystem;
        static int uiClickFrame = int.MinValue;
        static int uiClickPointer;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Engine.ResetHooks += () => { currentSystem = null; uiClickFrame = int.MinValue; };
        }

        /// <summary>The enabled EventSystem. The boot scene of a Unity game holds one; when none has been made
        /// here, one is made on first use (an object "EventSystem" kept across scene loads).</summary>
        public static EventSystem current
        {
            get
            {
                if (currentSystem == null)
                {
                    var go = new GameObject("EventSystem");
                    DontDestroyOnLoad(go);
                    go.AddComponent<EventSystem>();
                }
                return currentSystem;
            }
        }

        void OnEnable() { currentSystem = this; }
        void OnDisable() { if (currentSystem == this) currentSystem = null; }

        /// <summary>Whether that pointer (touch fingerId) is over a UI element: true in the frame a UI element
        /// was clicked with it (clicks between frames count for the next frame's Update).</summary>
        public bool IsPointerOverGameObject(int pointerId) =>
            pointerId == uiClickPointer && uiClickFrame >= Time.frameCount - 1;

        /// <summary>A UI element was clicked with that pointer now.</summary>
        internal static void PointerClickedUI(int pointerId)
        {
            uiClickPointer = pointerId;
            uiClickFrame = Time.frameCount;
        }
    }

    public class BaseEventData
    {
        readonly EventSystem system;
        public BaseEventData(EventSystem eventSystem) { system = eventSystem; }
    }

    /// <summary>What a pointer event carries; the scripts' drag handlers take it and read nothing from it.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
