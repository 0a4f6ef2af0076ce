/*
 * Matches the first-person camera's look speed to the current input device, using 125 on both axes
 * with a gamepad and 10 without one. Start finds the camera and sets the speed once, and Update
 * sets it again whenever Gamepad.current changes.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class inputManagerSensibility : MonoBehaviour
{
    /// <summary>
    /// Last Gamepad.current that was seen. Unplugging the pad makes it null, which drops both
    /// speeds to 10.
    /// </summary>
    private UnityEngine.InputSystem.Gamepad gamepad;
    private CinemachinePOVextension realFpscam;

    void Start()
    {
        // Find returns null if no active object has this name, so GetComponent would then throw.
        GameObject camObj = GameObject.Find("CM vcamFps");
        realFpscam = camObj.GetComponent<CinemachinePOVextension>();

        gamepad = UnityEngine.InputSystem.Gamepad.current;

        if (gamepad != null)
        {
            Debug.Log("Gamepad detected: " + gamepad.displayName);
            realFpscam.verticalSpeed = 125.0f;
            realFpscam.horizontalSpeed = 125.0f;
        }
        else
        {
            Debug.Log("No gamepad detected.");
            realFpscam.verticalSpeed = 10.0f;
            realFpscam.horizontalSpeed = 10.0f;
        }
    }

    void Update()
    {
        //changing camera movement speed selector depending on device in use
        if (gamepad != UnityEngine.InputSystem.Gamepad.current)
        {
            gamepad = UnityEngine.InputSystem.Gamepad.current;

            if (gamepad != null)
            {
                Debug.Log("Gamepad detected: " + gamepad.displayName);
                realFpscam.verticalSpeed = 125.0f;
                realFpscam.horizontalSpeed = 125.0f;
            }
            else
            {
                Debug.Log("No gamepad detected.");
                realFpscam.verticalSpeed = 10.0f;
                realFpscam.horizontalSpeed = 10.0f;
            }
        }
    }
}
