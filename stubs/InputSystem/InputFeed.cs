// Stand-in for Unity's Input System package, written for this project: the feed of typed or test input.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem;

public static class InputFeed
{
    internal static int frame;
    internal static readonly List<InputAction> live = new();
    static readonly List<(string control, bool down)> _pending = new();
    static Vector2? _mouseTo;

    public static void Hold(string control) { Check(control); _pending.Add((control, true)); }
    public static void Release(string control) { Check(control); _pending.Add((control, false)); }
    public static void Tap(string control) { Hold(control); Release(control); }
    public static void MoveMouse(float x, float y) { _mouseTo = new Vector2(x, y); }

    public static void Reset()
    {
        _pending.Clear();
        _mouseTo = null;
        Keyboard.current.Clear();
        Mouse.current.leftButton.Clear();
        Mouse.current.position.value = new Vector2(960f, 540f);
        Mouse.current.delta.value = Vector2.zero;
        foreach (InputAction action in live) action.enabled = false;
        live.Clear();
    }

    // The frame loop calls this first in each frame.
    internal static void Update()
    {
        frame++;
        // One change per control a frame; later ones wait.
        var touched = new HashSet<ButtonControl>();
        for (int i = 0; i < _pending.Count; i++)
        {
            ButtonControl button = Find(_pending[i].control);
            if (!touched.Add(button)) continue;
            button.Set(_pending[i].down);
            _pending.RemoveAt(i--);
        }

        Vector2Control position = Mouse.current.position;
        Vector2 old = position.value;
        if (_mouseTo.HasValue) position.value = _mouseTo.Value;
        Mouse.current.delta.value = position.value - old;
        _mouseTo = null;

        foreach (InputAction action in live.ToArray())
            if (action.enabled) action.Evaluate();
    }

    static void Check(string control)
    {
        if (Find(control) == null) throw new ArgumentException("not a button: " + control);
    }

    // A binding path (<Keyboard>/w, <Mouse>/leftButton) or a bare control name.
    internal static ButtonControl Find(string path)
    {
        if (string.IsNullOrEmpty(path)) return null;
        string control = path.Substring(path.IndexOf('/') + 1);
        bool left = control.Equals("leftButton", StringComparison.OrdinalIgnoreCase);
        if (left || path.StartsWith("<Mouse>", StringComparison.OrdinalIgnoreCase))
            return left ? Mouse.current.leftButton : null;
        return Keyboard.current[control];
    }
}
