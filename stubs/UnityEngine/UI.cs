// Stand-in for UnityEngine.UI (Graphic, Image, Text, Button, Toggle, Slider, InputField, ScrollRect), written
// from what the game's scripts call. Not Unity's code: it only makes the scripts run here. The widgets are
// MonoBehaviours, as in Unity, so GetComponent/AddComponent find them on objects.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Something drawn on the UI: a colour (DOFade tweens its alpha) and a material.</summary>
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        /// <summary>The material drawn with; null means the default UI material.</summary>
        public Material material { get; set; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            // A placeholder asked for an abstract UI type gets the plain concrete one.
            Engine.Concrete[typeof(Graphic)] = typeof(Image);
            Engine.Concrete[typeof(MaskableGraphic)] = typeof(Image);
            Engine.Concrete[typeof(Selectable)] = typeof(Button);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        Sprite overrideSpriteValue;
        float fill = 1f;

        public Sprite sprite { get; set; }
        /// <summary>Shown instead of sprite when set; reads back the sprite shown (sprite when none is set).</summary>
        public Sprite overrideSprite
        {
            get => overrideSpriteValue != null ? overrideSpriteValue : sprite;
            set => overrideSpriteValue = value;
        }
        /// <summary>How much of a filled image shows, 0 to 1.</summary>
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class Text : MaskableGraphic
    {
        string textValue = "";
        public string text { get => textValue; set => textValue = value ?? ""; }
        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
    }

    /// <summary>A UI control that can be switched off with interactable.</summary>
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>Whether a click reaches this control now: its object is active in the hierarchy, the component
        /// is enabled, it is interactable, and no CanvasGroup on it or above it lets raycasts through.</summary>
        internal bool Clickable() => !destroyed && isActiveAndEnabled && interactable && CanvasGroup.RaycastsReach(gameObject);
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>The host clicks the button: its onClick listeners run in the order they were added, if the
        /// button can be clicked now (active in the hierarchy, enabled, interactable, not under a CanvasGroup that
        /// lets raycasts through). Returns whether it ran.</summary>
        public bool Click()
        {
            if (!Clickable()) return false;
            EventSystem.PointerClickedUI(0);
            onClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>Setting a different value raises onValueChanged with it; setting the same value does nothing.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }

        /// <summary>The host clicks the toggle: it flips isOn if it can be clicked now (as Button.Click).
        /// Returns whether it did.</summary>
        public bool Click()
        {
            if (!Clickable()) return false;
            EventSystem.PointerClickedUI(0);
            isOn = !isOn;
            return true;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        float current, min, max = 1f;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        /// <summary>Always within [minValue, maxValue]; a change raises onValueChanged with the new value.</summary>
        public float value { get => current; set => Set(value); }
        /// <summary>Changing a bound clamps the value again (raising onValueChanged if that changes it).</summary>
        public float minValue { get => min; set { if (min == value) return; min = value; Set(current); } }
        public float maxValue { get => max; set { if (max == value) return; max = value; Set(current); } }

        void Set(float v)
        {
            float clamped = Mathf.Clamp(v, min, max);
            if (clamped == current) return;
            current = clamped;
            onValueChanged.Invoke(current);
        }
    }

    public class InputField : Selectable
    {
        string textValue = "";
        /// <summary>What the player has typed (the host sets it to type).</summary>
        public string text { get => textValue; set => textValue = value ?? ""; }
    }

    public class ScrollRect : UIBehaviour
    {
        /// <summary>The horizontal scroll position, 0 at the left end and 1 at the right end.</summary>
        public float horizontalNormalizedPosition { get; set; }
    }
}
