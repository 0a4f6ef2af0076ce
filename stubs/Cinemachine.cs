// Stand-in for Cinemachine 2, not Cinemachine: a virtual camera, its extensions and a brain that
// puts its state on the Unity camera; noise shakes nothing.
using System;
using System.Linq;
using UnityEngine;

namespace Cinemachine;

public class NoiseSettings
{
    public string name;
}

public class CinemachineBasicMultiChannelPerlin : MonoBehaviour
{
    public NoiseSettings m_NoiseProfile;
}

public class CinemachineVirtualCameraBase : MonoBehaviour
{
    public Transform Follow;
}

public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
{
    public T GetCinemachineComponent<T>() => GetComponent<T>();
}

public sealed class CinemachineCore
{
    public enum Stage { Body, Aim, Noise, Finalize }
}

public struct CameraState
{
    public Vector3 RawPosition;
    public Quaternion RawOrientation;
}

public abstract class CinemachineExtension : MonoBehaviour
{
    protected internal abstract void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime);
}

public class CinemachineBrain : MonoBehaviour
{
    private void LateUpdate()
    {
        // Takes the first virtual camera, unlike Cinemachine, whose brain picks the live camera by
        // priority; with Follow set, its position goes straight into the state.
        CinemachineVirtualCamera vcam = Engine.All<CinemachineVirtualCamera>().First();
        CameraState state = new CameraState
        {
            RawPosition = vcam.Follow != null ? vcam.Follow.position : vcam.transform.position,
            RawOrientation = vcam.transform.rotation
        };
        foreach (CinemachineCore.Stage stage in Enum.GetValues<CinemachineCore.Stage>())
        {
            foreach (CinemachineExtension extension in vcam.gameObject.components.OfType<CinemachineExtension>())
            {
                extension.PostPipelineStageCallback(vcam, stage, ref state, Time.deltaTime);
            }
        }
        transform.position = state.RawPosition;
        transform.rotation = state.RawOrientation;
    }
}
