// Stand-in for Unity's Input System package, written for this project: writing control state.
namespace UnityEngine.InputSystem.LowLevel;

public static class InputState
{
    public static void Change<TValue>(InputControl control, TValue value)
    {
        if (control is Vector2Control vector && value is Vector2 v) vector.value = v;
        else if (control is ButtonControl button && value is bool down) button.Set(down);
        else throw new System.ArgumentException("cannot write " + typeof(TValue).Name);
    }
}
