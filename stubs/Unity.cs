// A plain stand-in for the Unity engine, not served here: only what src/Scripts and the start call.
// Engine is the host's part: the start registers the scenes, loads one and runs the frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;

namespace UnityEngine;

public static class Engine {

    public static readonly List<GameObject> Objects = new();
    public static Action[] Scenes;
    public static int Scene { get; private set; }
    internal static int pendingScene = -1;
    internal static readonly List<GameObject> destroyed = new();

    public static void Load(int index) {
        pendingScene = -1;
        Objects.Clear();
        Physics2D.contacts.Clear();
        DOTween.tweens.Clear();
        Scene = index;
        Scenes[index]();
        Wake();
    }

    // One frame of Time.deltaTime: Start, FixedUpdate, the physics step, Update, the tweens, LateUpdate,
    // then the destroyed objects go and a scene asked for is loaded.
    public static void Frame() {
        Input.Step();
        Wake();
        foreach (var behaviour in Active<MonoBehaviour>().Where(b => b.enabled && !b.started)) {
            behaviour.started = true;
            behaviour.Send("Start");
        }
        // Runs FixedUpdate and the physics step once per frame, unlike Unity, which runs as many
        // fixed steps as fit into the elapsed time, zero included.
        Send("FixedUpdate");
        Physics2D.Step();
        Send("Update");
        DOTween.Step(Time.deltaTime);
        Send("LateUpdate");
        destroyed.ForEach(o => {
            o.transform.parent = null;
            Remove(o.transform);
        });
        destroyed.Clear();
        if (pendingScene >= 0) {
            Load(pendingScene);
        }
    }

    internal static List<T> Active<T>() => Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToList();

    static void Wake() {
        foreach (var behaviour in Active<MonoBehaviour>().Where(b => !b.awoken)) {
            behaviour.awoken = true;
            behaviour.Send("Awake");
        }
    }

    static void Send(string method) {
        foreach (var behaviour in Active<MonoBehaviour>().Where(b => b.enabled && b.started)) {
            behaviour.Send(method);
        }
    }

    static void Remove(Transform transform) {
        Objects.Remove(transform.gameObject);
        transform.children.ForEach(Remove);
    }
}

public class Object {

    public string name;

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
        // Awake for the copy waits here for the next Frame or Load; Unity calls it inside
        // Instantiate.
        var clone = original.Clone(null);
        clone.name = original.name + "(Clone)";
        clone.transform.position = position;
        clone.transform.rotation = rotation;
        return clone;
    }

    /// <summary>
    /// A destroyed object here only leaves the list at the end of the frame and stays non-null,
    /// unlike Unity, where it then compares equal to null.
    /// </summary>
    public static void Destroy(GameObject obj) => Engine.destroyed.Add(obj);
}

public class GameObject : Object {

    public string tag = "Untagged";
    public readonly Transform transform;
    internal readonly List<Component> components = new();
    private bool active = true;

    public GameObject(string name) {
        this.name = name;
        transform = Add(new Transform());
        Engine.Objects.Add(this);
    }

    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>
    /// Neither SetActive nor enabled calls OnEnable or OnDisable here, as Unity does.
    /// </summary>
    public void SetActive(bool value) => active = value;

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new() => Add(new T());

    private T Add<T>(T component) where T : Component {
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    // Scripts start fresh but for their public and [SerializeField] fields; the engine's own parts are copied whole.
    internal GameObject Clone(Transform parent) {
        var clone = new GameObject(name) { tag = tag, active = active };
        (clone.transform.parent, clone.transform.localPosition, clone.transform.localRotation, clone.transform.localScale) = (parent, transform.localPosition, transform.localRotation, transform.localScale);
        foreach (var component in components.Skip(1)) {
            clone.Add(component.Clone());
        }
        foreach (var child in transform.children) {
            child.gameObject.Clone(clone.transform);
        }
        return clone;
    }

    internal void Send(string method, object argument) {
        foreach (var behaviour in components.OfType<MonoBehaviour>().ToList()) {
            behaviour.Send(method, argument);
        }
    }

    public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);

    public static GameObject FindGameObjectWithTag(string tag) => Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.tag == tag);
}

public class Component : Object {

    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T GetComponentInParent<T>() => GetComponent<T>() ?? (transform.parent == null ? default : transform.parent.GetComponentInParent<T>());

    public T GetComponentInChildren<T>() => GetComponent<T>() ?? transform.children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

    internal virtual Component Clone() => (Component)MemberwiseClone();
}

public class Behaviour : Component {
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour {

    internal bool awoken;
    internal bool started;

    // Unity finds a script's messages by name, private ones too.
    internal void Send(string method, params object[] arguments) {
        GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, arguments);
    }

    internal override Component Clone() {
        var clone = (Component)Activator.CreateInstance(GetType());
        foreach (var field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
            if (field.IsPublic || field.IsDefined(typeof(SerializeField))) {
                // References are copied as they are here; Unity redirects references that point
                // inside the copied hierarchy to the copy's own parts.
                field.SetValue(clone, field.GetValue(this));
            }
        }
        return clone;
    }
}

public class Transform : Component {

    private Transform parentTransform;
    internal readonly List<Transform> children = new();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = new(1, 1, 1);

    // Setting the parent keeps the local values.
    public Transform parent {
        get => parentTransform;
        // Unity's setter keeps the world position and rotation instead.
        set {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }
    }

    public Vector3 position {
        get => parent == null ? localPosition : parent.TransformPoint(localPosition);
        set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
    }

    public Quaternion rotation {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 TransformPoint(Vector3 point) {
        var local = localPosition + localRotation * Vector3.Scale(localScale, point);
        return parent == null ? local : parent.TransformPoint(local);
    }

    private Vector3 InverseTransformPoint(Vector3 point) {
        var local = Quaternion.Inverse(localRotation) * ((parent == null ? point : parent.InverseTransformPoint(point)) - localPosition);
        return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
    }

    // Turns the z axis to the point, with the world's up.
    public void LookAt(Vector3 point) {
        var direction = point - position;
        if (direction.magnitude > 0) {
            rotation = Quaternion.Euler(-MathF.Asin(direction.y / direction.magnitude) * 180 / MathF.PI, MathF.Atan2(direction.x, direction.z) * 180 / MathF.PI, 0);
        }
    }
}

public struct Vector2 {

    public float x, y;

    public Vector2(float x, float y) {
        this.x = x;
        this.y = y;
    }

    public static Vector2 left => new(-1, 0);
    public static Vector2 right => new(1, 0);
    public static Vector2 up => new(0, 1);
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public Vector2 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : new(0, 0);

    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static Vector2 operator -(Vector2 a) => new(-a.x, -a.y);
}

public struct Vector3 {

    public float x, y, z;

    public Vector3(float x, float y, float z = 0) {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new(0, 0);
    public static Vector3 right => new(1, 0);
    public static Vector3 left => new(-1, 0);
    public static Vector3 up => new(0, 1);
    public static Vector3 down => new(0, -1);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
}

public struct Quaternion {

    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static Quaternion identity => new(0, 0, 0, 1);

    // Unity's order: about z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);

    private static Quaternion Axis(float x, float y, float z, float degrees) {
        var sin = MathF.Sin(degrees * MathF.PI / 360);
        return new(x * sin, y * sin, z * sin, MathF.Cos(degrees * MathF.PI / 360));
    }

    public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v) {
        var p = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
        return new(p.x, p.y, p.z);
    }
}

public struct Color {

    public float r, g, b, a;

    public Color(float r, float g, float b, float a) {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }
}

public static class Mathf {
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
}

public static class Random {

    private static System.Random random = new();

    /// <summary>
    /// Seeds feed System.Random here, so the numbers differ from Unity's for the same seed.
    /// </summary>
    public static void InitState(int seed) => random = new(seed);
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    public static int Range(int min, int max) => random.Next(min, max);
}

public static class Time {
    /// <summary>
    /// Fixed in this stub; in Unity, deltaTime is the measured length of the last frame.
    /// </summary>
    public static float deltaTime => 0.02f;
    public static float fixedDeltaTime => 0.02f;
}

// The start sets the axes, the left button and the mouse before the frames.
public static class Input {

    public static float horizontal, vertical;
    public static bool mouseButton;
    public static Vector3 mousePosition;
    private static bool held, released;

    /// <summary>
    /// Returns the raw value here; Unity smooths GetAxis toward the input over several frames.
    /// </summary>
    public static float GetAxis(string axisName) => GetAxisRaw(axisName);
    public static float GetAxisRaw(string axisName) => axisName == "Horizontal" ? horizontal : axisName == "Vertical" ? vertical : 0;
    public static bool GetMouseButton(int button) => button == 0 && mouseButton;
    public static bool GetMouseButtonUp(int button) => button == 0 && released;

    internal static void Step() {
        released = held && !mouseButton;
        held = mouseButton;
    }
}

public struct Keyframe {

    public float time, value;

    public Keyframe(float time, float value) {
        this.time = time;
        this.value = value;
    }
}

public class AnimationCurve {

    private readonly Keyframe[] keys;

    public AnimationCurve(params Keyframe[] keys) {
        this.keys = keys;
    }

    // Linear between the keys, flat beyond them.
    public float Evaluate(float time) {
        // Unity's Keyframe(time, value) has flat tangents, so its curve eases in and out of each
        // key instead of running straight.
        var next = Array.FindIndex(keys, k => k.time > time);
        if (next <= 0) {
            return keys[next == 0 ? 0 : keys.Length - 1].value;
        }
        var last = keys[next - 1];
        return last.value + (keys[next].value - last.value) * (time - last.time) / (keys[next].time - last.time);
    }
}

public static class PlayerPrefs {

    private static readonly Dictionary<string, float> values = new();

    /// <summary>
    /// Kept in memory only, unlike Unity, which saves them; the values survive scene loads but not
    /// the end of the process.
    /// </summary>
    public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out var value) ? value : defaultValue;
    public static void SetFloat(string key, float value) => values[key] = value;
}

public class Rigidbody2D : Component {
    public Vector2 velocity;
}

public class Collider2D : Behaviour {
}

// A box of that size centred in its object's local x-y plane, bounded on the world's x-y plane.
public class BoxCollider2D : Collider2D {

    public Vector2 size = new(1, 1);

    internal (Vector2 min, Vector2 max) Bounds() {
        var corners = new[] { -0.5f, 0.5f }.SelectMany(x => new[] { -0.5f, 0.5f }, (x, y) => transform.TransformPoint(new Vector3(x * size.x, y * size.y))).ToList();
        return (new(corners.Min(c => c.x), corners.Min(c => c.y)), new(corners.Max(c => c.x), corners.Max(c => c.y)));
    }
}

public struct RaycastHit2D {
    public Collider2D collider;
}

public static class Physics2D {

    internal static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new();

    private static List<BoxCollider2D> Colliders() => Engine.Active<BoxCollider2D>().Where(c => c.enabled).ToList();

    // The nearest collider that the ray crosses within distance.
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) {
        var hit = new RaycastHit2D();
        foreach (var collider in Colliders()) {
            var (min, max) = collider.Bounds();
            float near = 0, far = distance;
            Slab(origin.x, direction.x, min.x, max.x, ref near, ref far);
            Slab(origin.y, direction.y, min.y, max.y, ref near, ref far);
            if (near <= far) {
                distance = near;
                hit.collider = collider;
            }
        }
        return hit;
    }

    private static void Slab(float origin, float direction, float min, float max, ref float near, ref float far) {
        if (direction == 0) {
            far = origin < min || origin > max ? -1 : far;
        } else {
            float a = (min - origin) / direction, b = (max - origin) / direction;
            near = Math.Max(near, Math.Min(a, b));
            far = Math.Min(far, Math.Max(a, b));
        }
    }

    // Moves the bodies, then tells both sides of every pair that begins, keeps or stops overlapping.
    internal static void Step() {
        foreach (var body in Engine.Active<Rigidbody2D>()) {
            // Bodies move by velocity only here, with no gravity and no pushing apart, both of
            // which a default Unity Rigidbody2D has.
            body.transform.position += new Vector3(body.velocity.x, body.velocity.y) * Time.fixedDeltaTime;
        }
        var colliders = Colliders();
        var bounds = colliders.Select(c => c.Bounds()).ToList();
        var overlapping = new HashSet<(BoxCollider2D, BoxCollider2D)>();
        for (int i = 0; i < colliders.Count; i++) {
            for (int j = i + 1; j < colliders.Count; j++) {
                // Every overlapping pair of enabled boxes gets trigger messages here, walls
                // included, while Unity needs a Rigidbody2D and a trigger collider in the pair;
                // boxes whose edges only touch do not count.
                if (bounds[i].min.x < bounds[j].max.x && bounds[j].min.x < bounds[i].max.x && bounds[i].min.y < bounds[j].max.y && bounds[j].min.y < bounds[i].max.y) {
                    overlapping.Add((colliders[i], colliders[j]));
                }
            }
        }
        foreach (var pair in overlapping) {
            Send(contacts.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D", pair);
        }
        foreach (var pair in contacts.Where(p => !overlapping.Contains(p))) {
            Send("OnTriggerExit2D", pair);
        }
        contacts = overlapping;
    }

    private static void Send(string method, (BoxCollider2D, BoxCollider2D) pair) {
        pair.Item1.gameObject.Send(method, pair.Item2);
        pair.Item2.gameObject.Send(method, pair.Item1);
    }
}

public class Camera : Behaviour {

    public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

    // Orthographic: an 800 x 600 pixel screen centred on the camera, 60 pixels to a world unit.
    public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + new Vector3((position.x - 400) / 60, (position.y - 300) / 60, position.z);
}

public class Light : Behaviour {
    public float intensity = 1;
}

public class AudioSource : Behaviour {

    public bool isPlaying { get; private set; }

    /// <summary>
    /// Only a flag here: isPlaying stays true until Stop, while Unity clears it when a non-looping
    /// clip ends.
    /// </summary>
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}

public class ParticleSystem : Component {

    public float emissionRate;
    public bool isPlaying { get; private set; }
    public VelocityOverLifetimeModule velocityOverLifetime = new();

    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;

    public class VelocityOverLifetimeModule {
        public float zMultiplier;
    }
}

public class SpriteRenderer : Component {
    public Sprite sprite;
    public int sortingOrder;
}

// A blank placeholder for the art: a name only.
public class Sprite : Object {
}

public class CanvasGroup : Component {
    public float alpha = 1;
    public bool interactable = true, blocksRaycasts = true;
}

public class SerializeField : Attribute {
}

public class RangeAttribute : Attribute {
    public RangeAttribute(float min, float max) {
    }
}
