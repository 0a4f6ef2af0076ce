// Stand-in for the Unity engine, not Unity: what src/, the example and the tests call, a frame loop
// (Engine) and physics of boxes; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// RequireComponent does nothing here, unlike Unity, which adds the required component along with
/// the one that asks for it.
/// </summary>
public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
public class Header : Attribute { public Header(string header) { } }
public class Space : Attribute { }
public class SerializeField : Attribute { }

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public float magnitude => MathF.Sqrt(x * x + y * y);
    public Vector2 normalized => magnitude > 1e-5f ? new Vector2(x / magnitude, y / magnitude) : default;
    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero => default;
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 down => new Vector3(0, -1, 0);
    public float magnitude => MathF.Sqrt(Dot(this, this));
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static float Angle(Vector3 a, Vector3 b) => MathF.Acos(Math.Clamp(Dot(a, b) / (a.magnitude * b.magnitude), -1f, 1f)) * 180f / MathF.PI;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1f;
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static bool operator ==(Vector3 a, Vector3 b) => Dot(a - b, a - b) < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    // Unity's order: about z first, then x, then y.
    public static Quaternion Euler(float x, float y, float z) => Turn(new Vector3(0, 1, 0), y) * Turn(new Vector3(1, 0, 0), x) * Turn(new Vector3(0, 0, 1), z);

    private static Quaternion Turn(Vector3 axis, float degrees)
    {
        Vector3 v = axis * MathF.Sin(degrees * MathF.PI / 360f);
        return new Quaternion(v.x, v.y, v.z, MathF.Cos(degrees * MathF.PI / 360f));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Vector3 u = new Vector3(q.x, q.y, q.z);
        Vector3 t = Vector3.Cross(u, v) * 2f;
        return v + t * q.w + Vector3.Cross(u, t);
    }
}

public struct Color
{
    public float r, g, b, a;

    public static Color red => new Color { r = 1, a = 1 };
}

public static class Mathf
{
    public static float Sqrt(float f) => MathF.Sqrt(f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
}

public static class Time
{
    public static float deltaTime;
}

public static class Debug
{
    /// <summary>
    /// Writes to standard error, unlike Unity, which writes to its console and log; the gamepad
    /// test reads it there.
    /// </summary>
    public static void Log(object message) => Console.Error.WriteLine(message);
    /// <summary>
    /// Draws nothing, unlike Unity, which shows the line in the scene view.
    /// </summary>
    public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
}

// Stand-in only: Unity's player loop, which the example and the tests run.
public static class Engine
{
    internal static List<GameObject> objects = new();
    internal static List<IEnumerator> routines = new();

    public static void Frame()
    {
        // A fixed 0.02 s, unlike Unity, where deltaTime is the measured time of the last frame.
        Time.deltaTime = 0.02f;
        InputSystem.InputSystem.Update();
        Component[] components = All<Component>().ToArray();
        IEnumerator[] running = routines.ToArray();
        foreach (Component component in components.Where(c => !c.started))
        {
            component.started = true;
            Send(component, "Start");
        }
        foreach (Component component in components)
        {
            Send(component, "Update");
        }
        // Each routine is stepped once a frame whatever it yields, unlike Unity, which honours
        // waits such as WaitForSeconds.
        foreach (IEnumerator routine in running.Where(r => !r.MoveNext()))
        {
            routines.Remove(routine);
        }
        foreach (Component component in components)
        {
            Send(component, "LateUpdate");
        }
    }

    public static void Clear()
    {
        objects.Clear();
        routines.Clear();
        InputSystem.InputSystem.devices.Clear();
    }

    internal static IEnumerable<T> All<T>() => objects.SelectMany(o => o.components).OfType<T>();

    internal static void Send(Component component, string message) =>
        component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
}

public class GameObject
{
    public string name;
    public string tag;
    public Transform transform;
    internal List<Component> components = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        Engine.Send(component, "Awake");
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public static GameObject Find(string name) => Engine.objects.Find(o => o.name == name);
}

public class Component
{
    public GameObject gameObject;
    internal bool started;

    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class MonoBehaviour : Component
{
    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            Engine.routines.Add(routine);
        }
    }
}

public class Transform : Component
{
    public Transform parent;
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 forward => rotation * new Vector3(0, 0, 1);
    public Vector3 right => rotation * new Vector3(1, 0, 0);
    public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
    public Transform Find(string name) => Engine.objects.Find(o => o.transform.parent == this && o.name == name)?.transform;
}

public class Camera : Component
{
    public static Camera main => Engine.objects.Find(o => o.tag == "MainCamera")?.GetComponent<Camera>();
}

public class BoxCollider : Component
{
    public Vector3 size = new Vector3(1, 1, 1);
}

public struct RaycastHit
{
    public Vector3 normal;
    public float distance;
}

public static class Physics
{
    public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(origin, direction, out _, maxDistance);

    // The nearest box face that the ray enters within maxDistance; a start up to 1 mm inside a face still hits it.
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = new RaycastHit { distance = float.PositiveInfinity };
        // Only BoxColliders are tested, so a ray never hits the CharacterController, unlike Unity,
        // where the controller is a collider rays can hit.
        foreach (BoxCollider box in Engine.All<BoxCollider>())
        {
            Quaternion back = Quaternion.Inverse(box.transform.rotation);
            Vector3 o = back * (origin - box.transform.position), v = back * direction;
            float[] start = { o.x, o.y, o.z }, dir = { v.x, v.y, v.z }, half = { box.size.x / 2, box.size.y / 2, box.size.z / 2 }, normal = new float[3];
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float d = dir[i] == 0 ? 1e-9f : dir[i], enter = (-Math.Sign(d) * half[i] - start[i]) / d;
                far = Math.Min(far, (Math.Sign(d) * half[i] - start[i]) / d);
                if (enter > near)
                {
                    near = enter;
                    axis = i;
                }
            }
            if (near <= far && near >= -0.001f && near <= maxDistance && near < hitInfo.distance)
            {
                normal[axis] = -Math.Sign(dir[axis]);
                hitInfo = new RaycastHit { distance = Math.Max(near, 0), normal = box.transform.rotation * new Vector3(normal[0], normal[1], normal[2]) };
            }
        }
        return hitInfo.distance <= maxDistance;
    }
}

public class CharacterController : Component
{
    /// <summary>
    /// slopeLimit is never read here, unlike Unity, where the controller will not walk up slopes
    /// steeper than it.
    /// </summary>
    public float height = 2, slopeLimit = 45, stepOffset = 0.3f, skinWidth = 0.08f;
    public Vector3 center;

    public bool isGrounded { get; private set; }

    // No walls: moves, then sets the capsule's bottom (radius 0.5) on the surface below it when within skinWidth.
    public void Move(Vector3 motion)
    {
        transform.position += motion;
        Vector3 bottom = transform.position + center - new Vector3(0, Math.Max(height / 2, 0.5f), 0);
        isGrounded = Physics.Raycast(bottom + new Vector3(0, stepOffset, 0), Vector3.down, out RaycastHit hit, stepOffset + skinWidth);
        if (isGrounded)
        {
            // Example: with the bottom 0.05 above ground the ray starts 0.35 up, hits at 0.35
            // within 0.38, and the player drops 0.05 onto the ground; Unity's controller does no
            // such snapping.
            transform.position += new Vector3(0, stepOffset - hit.distance, 0);
        }
    }
}
