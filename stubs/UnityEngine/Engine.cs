// Stand-in for the Unity engine's player loop, time, input, physics queries and application, written
// from the game's scripts. The host builds scenes and calls Engine.Step once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<GameObject> destroys = new List<GameObject>();
        internal static readonly List<(GameObject obj, float time)> timedDestroys = new List<(GameObject, float)>();
        internal static int frame;
        static readonly HashSet<MonoBehaviour> awoken = new HashSet<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // A fresh start of the program: no scene, time at 0.
        public static void Reset()
        {
            objects.ToList().ForEach(Remove);
            coroutines.Clear();
            destroys.Clear();
            timedDestroys.Clear();
            touching.Clear();
            SceneManager.pending = null;
            Time.time = 0;
            Time.timeScale = 1;
            Input.keys.Clear();
            Input.axes.Clear();
            Application.quitRequested = false;
        }

        public static void Step(float seconds)
        {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> scripts = Components<MonoBehaviour>();
            // A script that is disabled in its first frame is still recorded here and in started,
            // yet Send skips it, so it never gets Awake or Start; Unity runs Awake whatever
            // enabled is, and runs Start when the script is first enabled.
            Send(scripts.Where(awoken.Add).ToList(), "Awake");
            Send(scripts.Where(started.Add).ToList(), "Start");
            Send(scripts, "Update");
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutines.Contains(coroutine) && coroutine.ready)
                {
                    coroutine.Resume();
                }
            }
            Components<NavMeshAgent>().ForEach(agent => agent.Move());
            Components<Rigidbody>().Where(body => !body.isKinematic && body.useGravity).ToList().ForEach(body => body.Fall());
            Send(scripts, "LateUpdate");
            Contacts();
            destroys.AddRange(timedDestroys.Where(due => Time.time >= due.time).Select(due => due.obj));
            timedDestroys.RemoveAll(due => Time.time >= due.time);
            destroys.ForEach(Remove);
            destroys.Clear();
            coroutines.RemoveAll(coroutine => !coroutine.owner.alive);
            if (SceneManager.pending != null)
            {
                objects.ToList().ForEach(Remove);
                coroutines.Clear();
                string scene = SceneManager.pending;
                SceneManager.pending = null;
                SceneManager.builders[scene]();
            }
            Input.keys.Clear();
        }

        internal static List<T> Components<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        // Calls the named message on each enabled script of a live, active object.
        static void Send(List<MonoBehaviour> scripts, string message, params object[] args)
        {
            foreach (MonoBehaviour script in scripts.Where(s => s.enabled && s.alive && s.gameObject.activeInHierarchy))
            {
                (Type, string) key = (script.GetType(), message);
                if (!messages.TryGetValue(key, out MethodInfo method))
                {
                    messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }
                method?.Invoke(script, args);
            }
        }

        // OnTriggerEnter goes to both objects when a collider and a trigger start touching.
        static void Contacts()
        {
            List<Collider> colliders = Components<Collider>().Where(c => c.enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Trigger contact needs no Rigidbody on either side here, unlike Unity, which
                    // sends trigger messages only when one of the pair has one; only
                    // OnTriggerEnter is ever sent.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Vector3.Distance(a.transform.position, b.transform.position) <= 2 && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        Send(a.gameObject.components.OfType<MonoBehaviour>().ToList(), "OnTriggerEnter", b);
                        Send(b.gameObject.components.OfType<MonoBehaviour>().ToList(), "OnTriggerEnter", a);
                    }
                }
            }
            touching = now;
        }

        static void Remove(GameObject obj)
        {
            obj.destroyed = true;
            objects.Remove(obj);
            awoken.ExceptWith(obj.components.OfType<MonoBehaviour>());
            started.ExceptWith(obj.components.OfType<MonoBehaviour>());
            obj.transform.parent?.children.Remove(obj.transform);
            obj.transform.children.ToList().ForEach(child => Remove(child.gameObject));
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        Space,
        E,
        Escape
    }

    // What the host holds down for the frame; key downs last one frame. Jump is the space key.
    public static class Input
    {
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        public static bool GetButtonDown(string buttonName) => buttonName == "Jump" && keys.Contains(KeyCode.Space);
        public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);
        /// <summary>
        /// Returns the raw held value, with none of Unity's smoothing.
        /// </summary>
        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static bool quitRequested;

        /// <summary>
        /// Only sets a flag that the host checks, where Unity closes the player.
        /// </summary>
        public static void Quit() => quitRequested = true;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public static class Physics
    {
        // The nearest enabled non-trigger collider on a masked layer that the swept sphere meets.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = Mathf.Infinity };
            Vector3 along = direction.normalized;
            foreach (Collider collider in Engine.Components<Collider>())
            {
                if (!collider.enabled || collider.isTrigger || (layerMask & 1 << collider.gameObject.layer) == 0)
                {
                    continue;
                }
                Vector3 toCentre = collider.transform.position - origin;
                float closest = System.Numerics.Vector3.Dot(toCentre.numerics, along.numerics);
                // Every collider counts as a sphere of radius 1 whatever its shape, unlike Unity's
                // casts, which test the real collider.
                float reach = closest * closest - toCentre.magnitude * toCentre.magnitude + (radius + 1) * (radius + 1);
                float distance = closest - MathF.Sqrt(reach);
                if (reach >= 0 && distance >= 0 && distance <= maxDistance && distance < hitInfo.distance)
                {
                    hitInfo.distance = distance;
                }
            }
            return hitInfo.distance <= maxDistance;
        }
    }
}
