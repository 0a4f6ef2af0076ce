// Stand-in for the Input System's controls, not the Input System: the example and the tests set their
// state; each frame works wasPressedThisFrame out from the frame before.
using System.Collections.Generic;

namespace UnityEngine.InputSystem.Controls;

public class ButtonControl
{
    internal static List<ButtonControl> all = new();
    public bool isPressed;
    private bool wasPressed;

    public ButtonControl() => all.Add(this);

    public bool wasPressedThisFrame { get; private set; }

    internal void Update()
    {
        wasPressedThisFrame = isPressed && !wasPressed;
        wasPressed = isPressed;
    }
}

public class KeyControl : ButtonControl { }

public class Vector2Control
{
    public Vector2 value;

    public Vector2 ReadValue() => value;
}
