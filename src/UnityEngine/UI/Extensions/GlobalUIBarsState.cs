/*
 * Three display states for the global UI bars, with explicit integer values.
 */
namespace UnityEngine.UI.Extensions
{
    public enum GlobalUIBarsState
    {
        Hidden = 0,
        OnTop = 1,
        Behind = 2
    }
}
