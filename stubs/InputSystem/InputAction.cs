// Stand-in for Unity's Input System package, written for this project: actions and bindings.
using System;
using System.Collections.Generic;

namespace UnityEngine.InputSystem;

public enum InputActionType { Value, Button }

public class InputAction
{
    public struct CallbackContext
    {
    }

    public struct CompositeSyntax
    {
        internal InputAction action;
        public CompositeSyntax With(string part, string path) { action._parts[part] = path; return this; }
    }

    readonly string _binding;
    Dictionary<string, string> _parts;
    object _last;

    public InputAction(string name = null, InputActionType type = default, string binding = null)
    {
        this.name = name;
        _binding = binding;
    }

    public string name { get; }
    public bool enabled { get; internal set; }
    public event Action<CallbackContext> started, performed, canceled;

    public CompositeSyntax AddCompositeBinding(string composite)
    {
        if (!string.Equals(composite, "2DVector", StringComparison.OrdinalIgnoreCase))
            throw new NotSupportedException("composite " + composite);
        _parts = new(StringComparer.OrdinalIgnoreCase);
        return new CompositeSyntax { action = this };
    }

    public void Enable()
    {
        if (enabled) return;
        enabled = true;
        // A held button waits for its next press; a composite reports its value on the next frame.
        _last = _parts == null ? Current() : null;
        InputFeed.live.Add(this);
    }

    public void Disable()
    {
        enabled = false;
        InputFeed.live.Remove(this);
    }

    public T ReadValue<T>() where T : struct
    {
        object value = enabled ? Current() : null;
        if (value == null) return default;
        if (value is bool down) value = down ? 1f : 0f;
        if (value is T t) return t;
        throw new InvalidOperationException($"{name} cannot be read as {typeof(T).Name}");
    }

    // Vector2 for a composite, bool for a button.
    object Current()
    {
        if (_parts != null)
        {
            Vector2 v = new Vector2(Part("Right") - Part("Left"), Part("Up") - Part("Down"));
            return v.x != 0f && v.y != 0f ? v.normalized : v;
        }
        return InputFeed.Find(_binding)?.isPressed == true;
    }

    float Part(string part) =>
        _parts.TryGetValue(part, out string path) && InputFeed.Find(path)?.isPressed == true ? 1f : 0f;

    internal void Evaluate()
    {
        object now = Current(), was = _last;
        _last = now;
        bool isOn = IsOn(now), wasOn = IsOn(was);
        var ctx = new CallbackContext();
        if (isOn && !wasOn) { started?.Invoke(ctx); performed?.Invoke(ctx); }
        else if (isOn && !now.Equals(was)) performed?.Invoke(ctx);
        else if (!isOn && wasOn) canceled?.Invoke(ctx);
    }

    static bool IsOn(object value) => value is bool b ? b : value is Vector2 v && (v.x != 0f || v.y != 0f);
}
