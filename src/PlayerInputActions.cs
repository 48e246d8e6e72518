using UnityEngine.InputSystem;

/// <summary>
/// The class generated for the game's input asset: the Player map, with ActionOver (the press) and Drag (the drag delta, a Vector2).
/// </summary>
public class PlayerInputActions
{
    public readonly PlayerActions Player = new PlayerActions();
    public void Enable()
    {
        Player.ActionOver.Enable();
        Player.Drag.Enable();
    }
    public class PlayerActions
    {
        public readonly InputAction ActionOver = new InputAction(), Drag = new InputAction();
    }
}
