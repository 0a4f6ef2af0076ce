// Does Unity's part for src/: builds the scene in code, then runs frames from typed commands,
// one line each, and prints what the player would see after each line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

public static class ExampleScene
{
    /// <summary>
    /// Later code finds the player, the virtual camera and the main camera by these names and tag,
    /// so renaming one breaks GameObject.Find and Camera.main.
    /// </summary>
    public static void Load()
    {
        Box("Ground", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100), Quaternion.identity);
        // Its top is a 50 degree slope rising towards +z from the ground 5 units ahead.
        Quaternion slope = Quaternion.Euler(-50, 0, 0);
        Box("Ramp", new Vector3(0, 0, 5) - slope * new Vector3(0, 0.5f, 0), new Vector3(20, 1, 20), slope);
        // Spans x 2 to 4 and y 1.2 to 1.7, so its underside is below a standing 2-unit player's
        // top but above a crouched one.
        Box("Ceiling", new Vector3(3, 1.45f, 0), new Vector3(2, 0.5f, 2), Quaternion.identity);
        GameObject mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<CinemachineBrain>();
        GameObject vcamFps = new GameObject("CM vcamFps");
        CinemachineVirtualCamera virtualCamera = vcamFps.AddComponent<CinemachineVirtualCamera>();
        vcamFps.AddComponent<CinemachineBasicMultiChannelPerlin>();
        vcamFps.AddComponent<CinemachinePOVextension>();
        GameObject input = new GameObject("Input");
        input.AddComponent<InputManager>();
        input.AddComponent<inputManagerSensibility>();
        GameObject player = new GameObject("Player");
        // With height 2 the capsule's bottom, center.y minus half the height, sits at the player's
        // own position.
        player.AddComponent<CharacterController>().center = new Vector3(0, 1, 0);
        PlayerController playerController = player.AddComponent<PlayerController>();
        // Only the names matter: the printout and the tests read them to tell which noise profile
        // the camera has.
        playerController.noiseIdle = new NoiseSettings { name = "idle" };
        playerController.noiseWalk = new NoiseSettings { name = "walk" };
        playerController.noiseSprint = new NoiseSettings { name = "sprint" };
        // The brain puts the camera at this point, 1.6 above the player's origin.
        virtualCamera.Follow = Child(player, "follow", 1.6f);
        // The crouch test expects the follow point at this same 0.6 once crouched.
        Child(player, "crouchPos", 0.6f);
        // No gamepad yet, so Gamepad.current stays null until a line says pad.
        InputSystem.AddDevice<Keyboard>();
        InputSystem.AddDevice<Mouse>();
        Engine.Frame();
    }

    private static void Box(string name, Vector3 position, Vector3 size, Quaternion rotation)
    {
        GameObject box = new GameObject(name);
        box.transform.position = position;
        box.transform.rotation = rotation;
        box.AddComponent<BoxCollider>().size = size;
    }

    private static Transform Child(GameObject parent, string name, float height)
    {
        Transform child = new GameObject(name).transform;
        child.parent = parent.transform;
        child.localPosition = new Vector3(0, height, 0);
        return child;
    }

    public static void Main()
    {
        // Makes float.TryParse accept 0.5, and the height print with a dot, in any locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Load();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Repeated spaces give no empty words; a blank line runs one frame with every control
            // released.
            Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
    }

    private static void Run(string[] words)
    {
        // Devices change before the control tables are built, so gamepad words on the same line
        // apply at once.
        if (words.Contains("pad"))
        {
            InputSystem.AddDevice<Gamepad>();
        }
        if (words.Contains("nopad"))
        {
            InputSystem.RemoveDevice(Gamepad.current);
        }
        Keyboard keyboard = Keyboard.current;
        Gamepad gamepad = Gamepad.current;
        Dictionary<string, ButtonControl> buttons = new()
        {
            ["w"] = keyboard.wKey, ["a"] = keyboard.aKey, ["s"] = keyboard.sKey, ["d"] = keyboard.dKey,
            ["shift"] = keyboard.leftShiftKey, ["space"] = keyboard.spaceKey, ["c"] = keyboard.cKey
        };
        Dictionary<string, Vector2Control> sticks = new() { ["mouse"] = Mouse.current.delta };
        if (gamepad != null)
        {
            buttons["south"] = gamepad.buttonSouth;
            buttons["east"] = gamepad.buttonEast;
            buttons["l3"] = gamepad.leftStickButton;
            sticks["lstick"] = gamepad.leftStick;
            sticks["rstick"] = gamepad.rightStick;
        }
        // Each button is set from this line alone, so one named on consecutive lines stays held
        // and its wasPressedThisFrame fires only once.
        foreach (KeyValuePair<string, ButtonControl> button in buttons)
        {
            button.Value.isPressed = words.Contains(button.Key);
        }
        // Sticks reset to zero unless this line gives them numbers.
        foreach (Vector2Control stick in sticks.Values)
        {
            stick.value = default;
        }
        int frames = 1;
        // For "w mouse 10 0 5": w is held, the mouse delta is (10, 0) and five frames run; the
        // last bare number wins, and zero or less runs no frame but still prints.
        for (int i = 0; i < words.Length; i++)
        {
            // Without two numbers after it a stick word falls through and is reported unknown, as
            // is lstick with no gamepad.
            if (sticks.TryGetValue(words[i], out Vector2Control stick) && i + 2 < words.Length
                && float.TryParse(words[i + 1], out float x) && float.TryParse(words[i + 2], out float y))
            {
                stick.value = new Vector2(x, y);
                i += 2;
            }
            else if (int.TryParse(words[i], out int count))
            {
                frames = count;
            }
            else if (!buttons.ContainsKey(words[i]) && words[i] != "pad" && words[i] != "nopad")
            {
                Console.WriteLine("unknown word: " + words[i]);
            }
        }
        for (int frame = 0; frame < frames; frame++)
        {
            Engine.Frame();
        }
        Transform player = GameObject.Find("Player").transform;
        CharacterController controller = player.GetComponent<CharacterController>();
        GameObject vcamFps = GameObject.Find("CM vcamFps");
        Console.WriteLine($"position {player.position} body {player.forward} camera {Camera.main.transform.position} facing {Camera.main.transform.forward} height {controller.height:F2} "
            + $"grounded {controller.isGrounded} noise {vcamFps.GetComponent<CinemachineBasicMultiChannelPerlin>().m_NoiseProfile.name} "
            + $"look {vcamFps.GetComponent<CinemachinePOVextension>().verticalSpeed}");
    }
}
