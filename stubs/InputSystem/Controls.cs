// Stand-in for Unity's Input System package, written for this project: devices and controls.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem;

public abstract class InputControl { }

public class ButtonControl : InputControl
{
    int _pressFrame = -1;
    public bool isPressed { get; private set; }
    public bool wasPressedThisFrame => _pressFrame == InputFeed.frame;

    internal void Set(bool down)
    {
        if (down == isPressed) return;
        isPressed = down;
        if (down) _pressFrame = InputFeed.frame;
    }

    internal void Clear() { isPressed = false; _pressFrame = -1; }
}

public class KeyControl : ButtonControl { }

public class Vector2Control : InputControl
{
    public Vector2 value { get; internal set; }
    public float magnitude => value.magnitude;
}

public class Keyboard : InputControl
{
    public static Keyboard current { get; } = new Keyboard();
    readonly Dictionary<string, KeyControl> _keys = new(StringComparer.OrdinalIgnoreCase);

    public KeyControl escapeKey => this["escape"];

    // The letter keys and the named keys that the game binds and the start types.
    public Keyboard()
    {
        for (char c = 'a'; c <= 'z'; c++) _keys[c.ToString()] = new KeyControl();
        foreach (string name in new[] { "escape", "tab", "leftShift" }) _keys[name] = new KeyControl();
    }

    // A key by control name (w, leftShift, tab ...); null for a key this keyboard lacks.
    public KeyControl this[string controlName] => _keys.TryGetValue(controlName, out KeyControl key) ? key : null;

    internal void Clear() { foreach (KeyControl key in _keys.Values) key.Clear(); }
}

public class Mouse : InputControl
{
    public static Mouse current { get; } = new Mouse();
    static Mouse() { current.position.value = new Vector2(960f, 540f); }
    public Vector2Control position { get; } = new Vector2Control();
    public Vector2Control delta { get; } = new Vector2Control();
    public ButtonControl leftButton { get; } = new ButtonControl();
}
