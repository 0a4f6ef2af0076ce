// Stand-in for Unity's Input System, not the Input System: devices that the example and the tests
// plug in and out.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem;

public class InputDevice
{
    public string displayName;
}

public class Keyboard : InputDevice
{
    public KeyControl wKey = new(), aKey = new(), sKey = new(), dKey = new();
    public KeyControl spaceKey = new(), leftShiftKey = new(), cKey = new();

    public static Keyboard current => InputSystem.Current<Keyboard>();
}

public class Mouse : InputDevice
{
    public Vector2Control delta = new();

    public static Mouse current => InputSystem.Current<Mouse>();
}

public class Gamepad : InputDevice
{
    public Vector2Control leftStick = new(), rightStick = new();
    public ButtonControl buttonSouth = new(), buttonEast = new(), leftStickButton = new();

    public static Gamepad current => InputSystem.Current<Gamepad>();
}

public static class InputSystem
{
    internal static List<InputDevice> devices = new();

    public static T AddDevice<T>() where T : InputDevice, new()
    {
        T device = new T { displayName = typeof(T).Name };
        devices.Add(device);
        return device;
    }

    /// <summary>
    /// Adding or removing a device here signals nothing, unlike the Input System, which raises
    /// InputSystem.onDeviceChange.
    /// </summary>
    public static void RemoveDevice(InputDevice device) => devices.Remove(device);

    internal static T Current<T>() => devices.OfType<T>().LastOrDefault();

    internal static void Update() => ButtonControl.all.ForEach(b => b.Update());
}
