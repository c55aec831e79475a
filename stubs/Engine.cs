// Stand-in for the Unity player (UnityEngine): the player loop, coroutines and invokes, mouse input,
// a top-down camera and a plain sphere physics. The host (the example) builds the scene and calls Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator body;
            public int frame;
            public float resumeAt;
        }

        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static int frameCount;
        public static bool quitting;

        public static void Clear()
        {
            scene.Clear();
            routines.Clear();
            Physics.contacts.Clear();
            frameCount = 0;
            Time.time = 0f;
            quitting = false;
            Input.mouseHeld = Input.wasHeld = false;
        }

        // One frame: physics, Start of new behaviours, Update, then the coroutines and invokes that are due.
        public static void Frame()
        {
            frameCount++;
            // Time advances a fixed 0.02 s a frame here, whatever real time passes; in Unity,
            // Time.time and deltaTime follow the clock and vary from frame to frame.
            Time.time = frameCount * Time.deltaTime;
            Physics.Step(Time.deltaTime);
            foreach (MonoBehaviour behaviour in Running())
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            foreach (MonoBehaviour behaviour in Running())
                if (behaviour.started)
                    Send(behaviour, "Update");
            foreach (Routine routine in routines.ToArray())
            {
                if (!routines.Contains(routine))
                    continue;
                if (!routine.owner.alive || !routine.owner.gameObject.activeInHierarchy)
                    routines.Remove(routine);
                else if (routine.frame < frameCount && Time.time >= routine.resumeAt - 1e-4f)
                    Resume(routine);
            }
            Input.wasHeld = Input.mouseHeld;
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            return scene.ToArray().SelectMany(go => go.components.OfType<MonoBehaviour>().ToArray())
                .Where(b => b.alive && b.enabled && b.gameObject.activeInHierarchy);
        }

        // Calls a script's method by name, private ones too, as Unity sends its messages.
        internal static object Send(MonoBehaviour behaviour, string methodName, params object[] args)
        {
            MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
                return null;
            return method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void SendToAll(GameObject go, string methodName, params object[] args)
        {
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray())
                Send(behaviour, methodName, args);
        }

        // A coroutine runs at once to its first yield.
        internal static void StartRoutine(MonoBehaviour owner, string name, IEnumerator body)
        {
            Routine routine = new Routine { owner = owner, name = name, body = body };
            routines.Add(routine);
            Resume(routine);
        }

        internal static void StopRoutine(MonoBehaviour owner, string name)
        {
            routines.RemoveAll(r => ReferenceEquals(r.owner, owner) && r.name == name);
        }

        static void Resume(Routine routine)
        {
            if (!routine.body.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            routine.frame = frameCount;
            // Any yield other than WaitForSeconds, WaitForEndOfFrame included, resumes on the next
            // frame; Unity resumes WaitForEndOfFrame at the end of the same frame.
            routine.resumeAt = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
        }
    }

    public static class Time
    {
        public const float deltaTime = 0.02f;
        public const float fixedDeltaTime = 0.02f;
        public static float time { get; internal set; }
    }

    // The host sets the mouse each frame; Down and Up are true only in the frame of the change.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        internal static bool wasHeld;

        /// <summary>
        /// Only mouse button 0 is modelled; every other button reads as never pressed, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseHeld && !wasHeld; }
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseHeld && wasHeld; }
    }

    // A top-down orthographic camera looking straight down.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int pixelWidth = 400;
        public int pixelHeight = 600;

        public static Camera main
        {
            get { return Engine.scene.Where(go => go.tag == "MainCamera" && go.activeInHierarchy).Select(go => go.GetComponent<Camera>()).FirstOrDefault(); }
        }

        /// <summary>
        /// The ray always points straight down from a point offset in x and z, whatever the
        /// camera's rotation; in Unity the ray follows the camera's orientation.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / pixelHeight;
            Vector3 offset = new Vector3((position.x - pixelWidth / 2f) * unitsPerPixel, 0f, (position.y - pixelHeight / 2f) * unitsPerPixel);
            return new Ray(transform.position + offset, new Vector3(0f, -1f, 0f));
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
    }

    public static class Physics
    {
        internal static readonly HashSet<(Rigidbody, Rigidbody)> contacts = new HashSet<(Rigidbody, Rigidbody)>();

        // Hits the first active object on a layer of the mask, taken as the level ground through its position.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            foreach (GameObject go in Engine.scene)
            {
                // Hits need no collider: any active object on a masked layer is hit as an endless
                // horizontal plane at its y, whereas Unity needs a collider.
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0 || ray.direction.y == 0f)
                    continue;
                float distance = (go.transform.position.y - ray.origin.y) / ray.direction.y;
                if (distance < 0f || distance > maxDistance)
                    continue;
                hitInfo.point = ray.origin + ray.direction * distance;
                return true;
            }
            return false;
        }

        // Bodies move by their velocity and slow by their drag; spheres (radius half localScale.x) that begin
        // to touch both get OnCollisionEnter. No bounce. Four sub-steps keep fast balls from passing through.
        internal static void Step(float time)
        {
            // There is no gravity and no collision response here, so touching bodies overlap.
            // Unity applies gravity to non-kinematic bodies by default and pushes colliding bodies
            // apart.
            Rigidbody[] bodies = Engine.scene.Select(go => go.GetComponent<Rigidbody>()).Where(b => b != null).ToArray();
            float step = time / 4f;
            for (int s = 0; s < 4; s++)
            {
                foreach (Rigidbody body in bodies)
                    if (Moving(body))
                    {
                        body.transform.position += body.velocity * step;
                        body.velocity = body.velocity * Math.Max(0f, 1f - body.drag * step);
                    }
                for (int i = 0; i < bodies.Length; i++)
                    for (int j = i + 1; j < bodies.Length; j++)
                        Touch(bodies[i], bodies[j]);
            }
        }

        static bool Moving(Rigidbody body)
        {
            return body.alive && body.gameObject.activeInHierarchy && !body.isKinematic;
        }

        static void Touch(Rigidbody a, Rigidbody b)
        {
            if (!a.alive || !b.alive || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy)
                return;
            float reach = (a.transform.localScale.x + b.transform.localScale.x) / 2f;
            if (Vector3.Distance(a.transform.position, b.transform.position) >= reach)
                contacts.Remove((a, b));
            else if (contacts.Add((a, b)))
            {
                Engine.SendToAll(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
                if (a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
                    Engine.SendToAll(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
            }
        }
    }
}
