using UnityEngine;
using Cinemachine;

// The look of the first-person virtual camera: mouse or right stick turn it from its own rotation
public class CinemachinePOVextension : CinemachineExtension
{
    public float verticalSpeed = 10.0f;
    public float horizontalSpeed = 10.0f;
    private Vector3 lookRotation;

    protected override void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
    {
        if (stage == CinemachineCore.Stage.Aim)
        {
            // x turns by verticalSpeed and Time.deltaTime (Cinemachine may pass -1), as the body turns
            Vector2 deltaInput = InputManager.Instance.GetMouseDelta();
            lookRotation.y += deltaInput.x * verticalSpeed * Time.deltaTime;
            lookRotation.x -= deltaInput.y * horizontalSpeed * Time.deltaTime;
            state.RawOrientation = transform.rotation * Quaternion.Euler(lookRotation.x, lookRotation.y, 0f);
        }
    }
}
