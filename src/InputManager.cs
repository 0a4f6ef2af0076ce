/*
 * Turns the current keyboard, mouse and, when one is attached, gamepad into movement, look, jump,
 * sprint and crouch answers, reading the devices afresh at each call. Awake publishes the instance
 * through the static property callers use; gamepad sticks are added to the keyboard or mouse
 * values and its buttons are or'ed with the keys.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

public class InputManager : MonoBehaviour
{
    public static InputManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    // W/A/S/D as the WASD composite gives them, normalized, plus the pad's left stick
    public Vector2 GetPlayerMovement()
    {
        Keyboard keyboard = Keyboard.current;
        Vector2 movement = new Vector2(Axis(keyboard.aKey, keyboard.dKey), Axis(keyboard.sKey, keyboard.wKey)).normalized;
        // Example: W and D give (0.71, 0.71); the stick is added after normalizing, so the sum can
        // exceed length 1.
        return Gamepad.current == null ? movement : movement + Gamepad.current.leftStick.ReadValue();
    }

    public Vector2 GetMouseDelta()
    {
        Vector2 delta = Mouse.current.delta.ReadValue();
        return Gamepad.current == null ? delta : delta + Gamepad.current.rightStick.ReadValue();
    }

    public bool PlayerJumpedThisFrame()
    {
        return Keyboard.current.spaceKey.wasPressedThisFrame || (Gamepad.current != null && Gamepad.current.buttonSouth.wasPressedThisFrame);
    }

    public bool PlayerSprint()
    {
        return Keyboard.current.leftShiftKey.isPressed || (Gamepad.current != null && Gamepad.current.leftStickButton.isPressed);
    }

    public bool PlayerCrouch()
    {
        return Keyboard.current.cKey.wasPressedThisFrame || (Gamepad.current != null && Gamepad.current.buttonEast.wasPressedThisFrame);
    }

    private float Axis(ButtonControl negative, ButtonControl positive)
    {
        return (positive.isPressed ? 1.0f : 0.0f) - (negative.isPressed ? 1.0f : 0.0f);
    }
}
