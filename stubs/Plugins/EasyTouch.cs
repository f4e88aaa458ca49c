// Stand-in for the Easy Touch Controls plug-in (ETCJoystick, ETCButton), written from what the scripts call.
// Not the plug-in's code. The project's copy of the plug-in was modified so that ETCButton.onDown passes a string
// (the button's object name); this stand-in does the same. There is no touch screen here: the stick and the
// buttons are driven by the keyboard keys of UnityEngine.Input (see ETCJoystick's Left, Right, Up and
// Down, and ETCButton.KeyMap).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>A virtual stick. While it is active and enabled, the held arrow keys and WASD make its axis
/// (each component -1, 0 or 1, a diagonal scaled to length 1). When the axis turns non-zero it raises onMoveStart,
/// while it is non-zero onMove(axis) once a frame, and when it turns back to zero (or the stick is disabled) onMoveEnd.</summary>
public class ETCJoystick : MonoBehaviour
{
    public UnityEvent onMoveStart = new UnityEvent();
    public UnityEvent<Vector2> onMove = new UnityEvent<Vector2>();
    public UnityEvent onMoveEnd = new UnityEvent();

    // The keys read for each direction.
    static readonly KeyCode[] Left = { KeyCode.LeftArrow, KeyCode.A };
    static readonly KeyCode[] Right = { KeyCode.RightArrow, KeyCode.D };
    static readonly KeyCode[] Up = { KeyCode.UpArrow, KeyCode.W };
    static readonly KeyCode[] Down = { KeyCode.DownArrow, KeyCode.S };

    bool moving;

    static bool Any(KeyCode[] keys)
    {
        foreach (var k in keys) if (Input.GetKey(k) || Input.GetKeyDown(k)) return true;
        return false;
    }

    // The direction the held keys give this frame.
    static Vector2 KeyAxis()
    {
        var axis = new Vector2((Any(Right) ? 1f : 0f) - (Any(Left) ? 1f : 0f), (Any(Up) ? 1f : 0f) - (Any(Down) ? 1f : 0f));
        return axis.magnitude > 1f ? axis.normalized : axis;
    }

    void Update()
    {
        var axis = KeyAxis();
        if (axis.x != 0f || axis.y != 0f)
        {
            if (!moving) { moving = true; onMoveStart.Invoke(); }
            onMove.Invoke(axis);
        }
        else if (moving)
        {
            moving = false;
            onMoveEnd.Invoke();
        }
    }

    void OnDisable()
    {
        if (!moving) return;
        moving = false;
        onMoveEnd.Invoke();
    }
}

/// <summary>A virtual button. While it is active, enabled and activated, the key KeyMap gives for its object's
/// name stands for a touch: onDown(name) on the frame the key goes down, onPressed on each later frame it stays
/// held, onUp when it is released (or the button is deactivated or disabled while held).</summary>
public class ETCButton : MonoBehaviour
{
    /// <summary>Raised with the button's object name (the project's modified plug-in passes it).</summary>
    public UnityEvent<string> onDown = new UnityEvent<string>();
    public UnityEvent onPressed = new UnityEvent();
    public UnityEvent onUp = new UnityEvent();
    /// <summary>A button that is not activated ignores its key.</summary>
    public bool activated = true;

    /// <summary>The key standing for each button, by the object names the scripts look for (HeroCombat's skill
    /// buttons, UpdateEquipPanel's two upgrade buttons). They avoid the keys the scripts read themselves
    /// (K, L, U, I, P, Y, N, 1-3, arrows, Return, Escape, joystick button 0) and the stick's WASD.</summary>
    public static readonly Dictionary<string, KeyCode> KeyMap = new Dictionary<string, KeyCode>
    {
        { "normalAttack", KeyCode.J },
        { "skill1", KeyCode.Z },
        { "skill2", KeyCode.X },
        { "skill3", KeyCode.C },
        { "dragonSkill", KeyCode.V },
        { "powerSkill", KeyCode.B },
        { "updateAllBtn", KeyCode.G },
        { "updateAllByDiaBtn", KeyCode.H },
    };

    bool pressed;

    void Update()
    {
        if (!KeyMap.TryGetValue(name, out var key)) return;
        if (!activated) { Release(); return; }
        bool held = Input.GetKey(key);
        if (Input.GetKeyDown(key))
        {
            pressed = true;
            onDown.Invoke(name);
        }
        else if (pressed && held) onPressed.Invoke();
        if (!held) Release();
    }

    void Release()
    {
        if (!pressed) return;
        pressed = false;
        onUp.Invoke();
    }

    void OnDisable() => Release();
}
