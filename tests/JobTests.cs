/*
 * Drives the player by setting key, mouse and gamepad states and checks position, speed, height,
 * camera direction, noise and look speed. The constructor clears the engine's static objects,
 * coroutines and devices; that shared state is why parallel runs are off. Hold releases its
 * controls without running a frame, so a press reads as new only on its first frame.
 */
using System;
using System.IO;
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads the example's scene and runs frames of 1/50 s through src/.
public class JobTests
{
    private readonly Keyboard keys;
    private readonly Transform player;
    private readonly CharacterController controller;

    public JobTests()
    {
        // Without the clear, GameObject.Find would return the previous test's player, which comes
        // first in the list.
        Engine.Clear();
        ExampleScene.Load();
        keys = Keyboard.current;
        player = GameObject.Find("Player").transform;
        controller = player.GetComponent<CharacterController>();
    }

    // Holds the controls for the frames, then lets them go.
    private static void Hold(int frames, params ButtonControl[] controls)
    {
        Array.ForEach(controls, c => c.isPressed = true);
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
        }
        Array.ForEach(controls, c => c.isPressed = false);
    }

    // Units a second over flat ground, after two frames for a new speed to settle.
    private float Speed(params ButtonControl[] controls)
    {
        // Fifty frames are one second, so the horizontal distance is the speed; walking at 4
        // covers 0.08 a frame.
        Hold(2, controls);
        Vector3 start = player.position;
        Hold(50, controls);
        Vector3 moved = player.position - start;
        return new Vector3(moved.x, 0, moved.z).magnitude;
    }

    private void Crouch()
    {
        Hold(1, keys.cKey);
        Hold(13);
    }

    private static string Noise() => GameObject.Find("CM vcamFps").GetComponent<CinemachineBasicMultiChannelPerlin>().m_NoiseProfile.name;

    [Fact]
    public void WalkGoesAtWalkSpeedAndNoFasterDiagonally()
    {
        Assert.Equal(4, Speed(keys.wKey), 2);
        Assert.Equal(4, Speed(keys.sKey, keys.aKey), 2);
        // W gave 52 frames at 0.08, z 4.16; S with A then moved 52 frames at 4/√2 per axis, 2.94
        // back and left.
        Assert.Equal(-2.94f, player.position.x, 2);
        Assert.Equal(4.16f - 2.94f, player.position.z, 2);
    }

    [Fact]
    public void LookTurnsBodyAndCameraAndWalkingFollows()
    {
        // Delta 10 times speed 10 times 0.02 s turns 2 degrees a frame, so ten frames give 20
        // degrees for body and camera.
        Mouse.current.delta.value = new Vector2(10, 0);
        Hold(10);
        Assert.Equal(MathF.Sin(20 * MathF.PI / 180), player.forward.x, 3);
        Assert.Equal(player.forward.x, Camera.main.transform.forward.x, 3);
        // A delta y of 10 lowers the pitch angle by 2 degrees a frame, so five frames tilt the
        // camera 10 degrees up.
        Mouse.current.delta.value = new Vector2(0, 10);
        Hold(5);
        Assert.Equal(MathF.Sin(10 * MathF.PI / 180), Camera.main.transform.forward.y, 3);
        Mouse.current.delta.value = default;
        Hold(20, keys.wKey);
        Assert.Equal(MathF.Tan(20 * MathF.PI / 180), player.position.x / player.position.z, 3);
    }

    [Fact]
    public void SprintGoesAtSprintSpeedWithItsNoiseOverWalkAndIdle()
    {
        Assert.Equal("idle", Noise());
        Hold(1, keys.sKey);
        Assert.Equal("walk", Noise());
        Assert.Equal(6, Speed(keys.sKey, keys.leftShiftKey), 2);
        Assert.Equal("sprint", Noise());
    }

    [Fact]
    public void SprintStaysAfterShiftUntilStillAndNeverWhileCrouched()
    {
        Hold(1, keys.sKey, keys.leftShiftKey);
        Assert.Equal(6, Speed(keys.sKey), 2);
        Hold(1);
        Assert.Equal(4, Speed(keys.sKey), 2);
        Crouch();
        Assert.Equal(2, Speed(keys.sKey, keys.leftShiftKey), 2);
    }

    [Fact]
    public void JumpRisesAndGravityLands()
    {
        Hold(1, keys.spaceKey);
        // A take-off speed of √(3g) ≈ 5.42, the speed that reaches 1.5 units, less one frame of
        // gravity, times 0.02 s gives about 0.105.
        Assert.Equal((MathF.Sqrt(3 * 9.81f) - 9.81f * 0.02f) * 0.02f, player.position.y, 4);
        Assert.False(controller.isGrounded);
        Hold(60);
        Assert.Equal(0, player.position.y, 3);
        Assert.True(controller.isGrounded);
    }

    [Fact]
    public void NoJumpInTheAirNorAfterClimbingTheSteepRamp()
    {
        float peak = 0;
        for (int i = 0; i < 40; i++)
        {
            // Presses at frames 0, 11, 22 and 33 all fall after take-off and before the roughly
            // 1.1 s flight ends, so a peak near 1.5 means only the first jumped.
            keys.spaceKey.isPressed = i % 11 == 0;
            Hold(1);
            peak = Math.Max(peak, player.position.y);
        }
        Assert.InRange(peak, 1.4f, 1.6f);
        Hold(30);
        Hold(100, keys.wKey);
        float y = player.position.y;
        Hold(1, keys.spaceKey);
        // y above 0.1 shows the player is on the ramp; a lower y after the press shows a slide
        // instead of a jump.
        Assert.True(y > 0.1f && player.position.y < y);
    }

    [Fact]
    public void CrouchShrinksLowersAndSlowsThenStandsUp()
    {
        Crouch();
        Assert.Equal(0.5f, controller.height);
        Assert.Equal(0.5f, controller.center.y);
        // Height 0.5 with center 0.5 keeps the capsule's bottom, 0.5 minus max(0.25, 0.5), at the
        // feet.
        Assert.Equal(0.6f, player.Find("follow").position.y - player.position.y, 3);
        Assert.Equal(2, Speed(keys.wKey), 2);
        Crouch();
        Assert.Equal(2, controller.height);
    }

    [Fact]
    public void CrouchIsRefusedWhileSprintingAndStandingUpUnderTheCeiling()
    {
        Hold(1, keys.sKey, keys.leftShiftKey);
        Hold(1, keys.sKey, keys.cKey);
        Hold(13);
        Assert.Equal(2, controller.height);
        Crouch();
        // Crouched at 2 a second, 75 frames take the player to about x 3, under the ceiling box,
        // and 50 more to about 5, past it.
        Hold(75, keys.dKey);
        Crouch();
        Assert.Equal(0.5f, controller.height);
        Hold(50, keys.dKey);
        Crouch();
        Assert.Equal(2, controller.height);
    }

    [Fact]
    public void SteepRampIsClimbedSlowlyAndSlidDown()
    {
        Hold(100, keys.wKey);
        Assert.InRange(Speed(keys.wKey), 0.6f, 0.8f);
        Vector3 top = player.position;
        Hold(5);
        float creep = top.z - player.position.z;
        Assert.True(creep > 0 && player.position.y < top.y);
        top = player.position;
        Hold(5, keys.sKey);
        Assert.True(top.z - player.position.z > 2 * creep);
    }

    [Fact]
    public void LookSpeedFollowsTheGamepadWhoseControlsMove()
    {
        CinemachinePOVextension look = GameObject.Find("CM vcamFps").GetComponent<CinemachinePOVextension>();
        StringWriter log = new();
        Console.SetError(log);
        Assert.Equal(10, look.verticalSpeed);
        Gamepad gamepad = InputSystem.AddDevice<Gamepad>();
        // Stick back with the stick button held: 6 is the sprint speed, as with shift.
        gamepad.leftStick.value = new Vector2(0, -1);
        Assert.Equal(6, Speed(gamepad.leftStickButton), 2);
        Assert.Equal(125, look.horizontalSpeed);
        Assert.Contains("Gamepad detected: Gamepad", log.ToString());
        InputSystem.RemoveDevice(gamepad);
        Hold(1);
        Assert.Equal(10, look.verticalSpeed);
        Assert.Contains("No gamepad detected.", log.ToString());
    }
}
