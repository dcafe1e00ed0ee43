// A plain stand-in for the Unity engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;

    public static void Destroy(Object obj) => Engine.Destroyed.Add(obj);

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        GameObject copy = Copy(original);
        copy.name += "(Clone)";
        copy.transform.position = position;
        Engine.Objects.Add(copy);
        return copy;
    }

    private static GameObject Copy(GameObject original)
    {
        GameObject copy = new GameObject(original.name) { tag = original.tag };
        foreach (Component component in original.components)
        {
            Component made = component is Transform ? copy.transform : copy.AddComponent(component.GetType());
            foreach (FieldInfo field in component.GetType().GetFields())
            {
                object value = field.GetValue(component);
                field.SetValue(made, value is IList ? Activator.CreateInstance(field.FieldType, value) : value);
            }
        }
        for (int i = 0; i < original.transform.childCount; i++)
        {
            Copy(original.transform.GetChild(i).gameObject).transform.SetParent(copy.transform);
        }
        return copy;
    }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    internal readonly List<Component> components = new();

    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        foreach (Type type in components.Prepend(typeof(Transform)))
        {
            AddComponent(type);
        }
    }

    public Transform transform => GetComponent<Transform>();
    public bool CompareTag(string tag) => this.tag == tag;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public Component AddComponent(Type type)
    {
        Component component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        components.Add(component);
        return component;
    }

    /// <summary>
    /// An unknown tag gives an empty array here, unlike Unity, which throws for an undefined tag.
    /// Only objects in Engine.Objects are searched, not their children.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Objects.Where(o => o.CompareTag(tag)).ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
}

public class MonoBehaviour : Component
{
}

public class Transform : Component
{
    public Vector3 position, localScale, eulerAngles;
    private readonly List<Transform> children = new();

    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public Transform Find(string name) => children.FirstOrDefault(child => child.gameObject.name == name);
    /// <summary>
    /// Unlike Unity, the child keeps its own position instead of following the parent, and it is
    /// not removed from a previous parent's list.
    /// </summary>
    public void SetParent(Transform parent) => parent.children.Add(this);
    /// <summary>
    /// Only z is applied; x and y are ignored, unlike Unity.
    /// </summary>
    public void Rotate(float x, float y, float z) => eulerAngles.z += z;
}

public class SpriteRenderer : Component
{
    public Sprite sprite;
    public bool enabled = true;
}

public class Sprite : Object // a blank placeholder
{
}

public enum RigidbodyType2D { Dynamic, Static }

public class Rigidbody2D : Component
{
    public float gravityScale = 1;
    public RigidbodyType2D bodyType;
    internal float speed;
}

public class Collider2D : Component
{
    public Vector3 size = new Vector3(1, 1);
    public bool isTrigger;
}

public class Collision2D
{
    public GameObject gameObject;
}

public class Camera : Component
{
    /// <summary>
    /// Throws when no object is tagged MainCamera, where Unity returns null.
    /// </summary>
    public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponent<Camera>();

    /// <summary>
    /// A fixed linear mapping, unlike Unity, which uses the camera's projection and the real screen
    /// size.
    /// </summary>
    public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(transform.position.x + (p.x - 640) / 45, transform.position.y + (p.y - 360) / 45);
}

public static class Input
{
    public static Vector3 mousePosition;
    public static bool[] mouseButtons = new bool[3];

    public static bool GetMouseButton(int button) => mouseButtons[button];
}

public static class Time
{
    public static float deltaTime;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class PlayerPrefs
{
    private static readonly Dictionary<string, int> values = new();

    public static void SetInt(string key, int value) => values[key] = value;
    public static int GetInt(string key) => values.GetValueOrDefault(key);
}

public static class Random
{
    private static readonly System.Random random = new();

    public static int Range(int min, int max) => random.Next(min, max);
    public static float Range(float min, float max) => min + (max - min) * random.Next(16777217) / 16777216f;
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z = 0) => (this.x, this.y, this.z) = (x, y, z);

    public override string ToString() => $"({x:F2}, {y:F2})";
}

public struct Quaternion
{
    public static Quaternion identity;
}

public static class Engine
{
    public static readonly List<GameObject> Objects = new();
    internal static readonly HashSet<Object> Destroyed = new();
    private static readonly HashSet<GameObject> started = new();
    private static readonly HashSet<(GameObject, GameObject)> touching = new();

    public static void Frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        GameObject[] scene = Objects.ToArray();
        Send(scene.Where(started.Add).ToArray(), "Start");
        // FixedUpdate runs once per frame with the frame's deltaTime, unlike Unity's fixed
        // timestep.
        Send(scene, "FixedUpdate");
        foreach (Rigidbody2D body in scene.SelectMany(o => o.components.OfType<Rigidbody2D>()))
        {
            body.speed = body.bodyType == RigidbodyType2D.Dynamic ? body.speed + 9.81f * body.gravityScale * deltaTime : 0;
            body.transform.position.y -= body.speed * deltaTime;
        }
        for (int later = 0; later < scene.Length; later++)
        {
            Array.ForEach(scene[..later], earlier => Touch(scene[later], earlier));
        }
        Send(scene, "Update");
        Objects.RemoveAll(Destroyed.Contains);
        Destroyed.Clear();
    }

    private static void Touch(GameObject later, GameObject earlier)
    {
        Collider2D a = later.GetComponent<Collider2D>(), b = earlier.GetComponent<Collider2D>();
        Vector3 p = later.transform.position, q = earlier.transform.position;
        if (a == null || b == null || Math.Abs(p.x - q.x) * 2 >= a.size.x + b.size.x || Math.Abs(p.y - q.y) * 2 >= a.size.y + b.size.y)
        {
            touching.Remove((later, earlier));
        }
        else if (touching.Add((later, earlier)))
        {
            bool trigger = a.isTrigger || b.isTrigger;
            string message = trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D";
            Send(new[] { later }, message, trigger ? b : new Collision2D { gameObject = earlier });
            Send(new[] { earlier }, message, trigger ? a : new Collision2D { gameObject = later });
        }
    }

    private static void Send(GameObject[] targets, string message, params object[] args)
    {
        foreach (MonoBehaviour behaviour in targets.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray())
        {
            try
            {
                behaviour.GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }
}
