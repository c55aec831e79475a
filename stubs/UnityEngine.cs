// Stand-in for the Unity engine (UnityEngine), which can't be had here: only the members that the
// scripts and the example call. The player loop, input and physics are in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool alive { get { return !destroyed; } }

        // Clones a GameObject with all its components into the scene and runs the clones' Awake at once.
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.tag = original.tag;
            copy.layer = original.layer;
            copy.components.Clear();
            // Components are shallow copies made with MemberwiseClone, so a list or other
            // reference field is shared between original and clone, while Unity's Instantiate
            // gives each clone its own copy of serialized lists.
            foreach (Component component in original.components)
                copy.components.Add(component.CloneFor(copy));
            copy.transform = (Transform)copy.components[0];
            Engine.SendToAll(copy, "Awake");
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Destroy takes effect at once, before the rest of the frame runs; Unity defers it
            // until after the current frame's updates.
            obj.destroyed = true;
            if (obj is GameObject go)
                Engine.scene.Remove(go);
            else if (obj is Component component)
                component.gameObject.components.Remove(component);
        }

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b)
        {
            if (a is null)
                return b is null || !b.alive;
            if (b is null)
                return !a.alive;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform;
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        // A prefab is kept out of the scene: it gets no messages and no physics.
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            if (!prefab)
                Engine.scene.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            // Awake runs for any object in the scene, active or not; Unity does not call Awake on
            // an inactive GameObject until it is activated.
            if (component is MonoBehaviour behaviour && Engine.scene.Contains(this))
                Engine.Send(behaviour, "Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
                if (component is T found)
                    return found;
            return default(T);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        internal override bool alive { get { return !destroyed && (gameObject is null || !gameObject.destroyed); } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal Component CloneFor(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Vector3 eulerAngles;
        public Transform parent;

        public void LookAt(Vector3 target)
        {
            Vector3 d = target - position;
            if (d.magnitude == 0f)
                return;
            float yaw = MathF.Atan2(d.x, d.z) * 180f / MathF.PI;
            float pitch = -MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * 180f / MathF.PI;
            eulerAngles = new Vector3((pitch + 360f) % 360f, (yaw + 360f) % 360f, 0f);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(string methodName)
        {
            Engine.StartRoutine(this, methodName, (IEnumerator)Engine.Send(this, methodName));
        }

        public void StartCoroutine(string methodName, object value)
        {
            Engine.StartRoutine(this, methodName, (IEnumerator)Engine.Send(this, methodName, value));
        }

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartRoutine(this, null, routine);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopRoutine(this, methodName);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.StartRoutine(this, "Invoke " + methodName, CallLater(methodName, time));
        }

        public void CancelInvoke(string methodName)
        {
            Engine.StopRoutine(this, "Invoke " + methodName);
        }

        IEnumerator CallLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Send(this, methodName);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public float drag;
        public float mass = 1f;

        // As one physics step of that force would.
        public void AddForce(Vector3 force)
        {
            velocity += force * (Time.fixedDeltaTime / mass);
        }
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class Material
    {
        public Color color = new Color(1f, 1f, 1f);

        public Material()
        {
        }

        public Material(Material source)
        {
            color = source.color;
        }
    }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial = new Material();
        Material own;

        // Each renderer gets its own copy of its material on first use.
        public Material material { get { return own ?? (own = new Material(sharedMaterial)); } }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Nothing plays and nothing stops it, so isPlaying stays true once set; in Unity it
            // turns false when the clip finishes.
            isPlaying = true;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }

        public void PlayOneShot(AudioClip clip)
        {
            isPlaying = true;
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public float magnitude { get { return MathF.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { return magnitude > 1e-5f ? this / magnitude : zero; } }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) { return Math.Clamp(value, min, max); }
        public static int Clamp(int value, int min, int max) { return Math.Clamp(value, min, max); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// The maximum is never returned, as NextDouble stays below 1; Unity's float Range can
        /// return the maximum.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }

        // The maximum is exclusive.
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    // Kept in a file under Application.persistentDataPath, so values survive a restart.
    public static class PlayerPrefs
    {
        static string path { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, int> Load()
        {
            if (!File.Exists(path))
                return new Dictionary<string, int>();
            return File.ReadAllLines(path).Select(line => line.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));
        }

        public static int GetInt(string key)
        {
            return Load().TryGetValue(key, out int value) ? value : 0;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> values = Load();
            values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Application
    {
        // Set by the host, as Unity's player settings set them.
        public static string identifier;
        public static string persistentDataPath = ".";

        public static void Quit()
        {
            // Only a flag is set, and frames go on until the host checks Engine.quitting, whereas
            // a Unity player shuts down.
            Engine.quitting = true;
        }
    }
}
