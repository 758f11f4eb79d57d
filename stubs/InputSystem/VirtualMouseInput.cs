// Stand-in for Unity's Input System package, written for this project: a software mouse component.
namespace UnityEngine.InputSystem.UI;

public class VirtualMouseInput : MonoBehaviour
{
    Mouse _virtualMouse;
    public Mouse virtualMouse => _virtualMouse ??= new Mouse();
}
