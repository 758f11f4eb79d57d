/*
 * Creates the nine Player actions and their bindings once, in the constructor, and exposes them
 * through the read-only PlayerActions struct. No action is enabled here, and a new InputAction
 * stays disabled until Enable is called on it.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The Player input actions (Move, Attack, Reload, Previous, Next, Melee, Sprint, Pause, Inventory)
/// with their keyboard and mouse bindings.
/// </summary>
public class PlayerInput
{
    private readonly PlayerActions _player;

    public PlayerInput()
    {
        InputAction move = new InputAction("Move", InputActionType.Value);
        // Move reads a Vector2 from a 2DVector composite of W, S, A and D, so opposite keys held
        // together cancel on that axis.
        move.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w")
            .With("Down", "<Keyboard>/s")
            .With("Left", "<Keyboard>/a")
            .With("Right", "<Keyboard>/d");

        // The arguments follow the constructor's parameter order. Since all are InputAction,
        // reordering them here would bind keys to the wrong properties without any error.
        _player = new PlayerActions(
            move,
            new InputAction("Attack", InputActionType.Button, "<Mouse>/leftButton"),
            new InputAction("Reload", InputActionType.Button, "<Keyboard>/r"),
            new InputAction("Previous", InputActionType.Button, "<Keyboard>/q"),
            new InputAction("Next", InputActionType.Button, "<Keyboard>/e"),
            new InputAction("Melee", InputActionType.Button, "<Keyboard>/f"),
            new InputAction("Sprint", InputActionType.Button, "<Keyboard>/leftShift"),
            new InputAction("Pause", InputActionType.Button, "<Keyboard>/p"),
            new InputAction("Inventory", InputActionType.Button, "<Keyboard>/tab"));
    }

    public PlayerActions Player
    {
        get { return _player; }
    }

    /// <summary>
    /// Its properties are get-only, and copies returned by Player still refer to the same
    /// InputAction objects, since InputAction is a class.
    /// </summary>
    public struct PlayerActions
    {
        public PlayerActions(InputAction move, InputAction attack, InputAction reload,
            InputAction previous, InputAction next, InputAction melee, InputAction sprint,
            InputAction pause, InputAction inventory)
        {
            Move = move;
            Attack = attack;
            Reload = reload;
            Previous = previous;
            Next = next;
            Melee = melee;
            Sprint = sprint;
            Pause = pause;
            Inventory = inventory;
        }

        public InputAction Move { get; }
        public InputAction Attack { get; }
        public InputAction Reload { get; }
        public InputAction Previous { get; }
        public InputAction Next { get; }
        public InputAction Melee { get; }
        public InputAction Sprint { get; }
        public InputAction Pause { get; }
        public InputAction Inventory { get; }
    }
}
