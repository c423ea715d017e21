// Stand-in for the Unity engine's objects and components, written from the game's scripts: the
// scene is a flat list of objects, and each collider is a sphere of radius 1 around its object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal virtual bool alive => true;

        // A destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => a is null || !a.alive ? b is null || !b.alive : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
            Instantiate(original, position, rotation, null);

        // Fields of the copied components that point into the original point into the copy.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copies = new Dictionary<Object, Object>();
            GameObject clone = Clone(original, copies);
            foreach (Component component in copies.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object target && copies.TryGetValue(target, out Object copy))
                        {
                            field.SetValue(component, copy);
                        }
                    }
                }
            }
            clone.transform.parent = parent;
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        static GameObject Clone(GameObject original, Dictionary<Object, Object> copies)
        {
            var clone = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copies[original] = clone;
            copies[original.transform] = clone.transform;
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localRotation = original.transform.localRotation;
            clone.transform.localScale = original.transform.localScale;
            foreach (Component component in original.components.Skip(1))
            {
                var copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                clone.components.Add(copy);
                copies[component] = copy;
            }
            foreach (Transform child in original.transform.children)
            {
                Clone(child.gameObject, copies).transform.parent = clone.transform;
            }
            return clone;
        }

        // Takes effect at the end of the frame.
        public static void Destroy(GameObject obj) => Engine.destroys.Add(obj);

        public static void Destroy(GameObject obj, float t) => Engine.timedDestroys.Add((obj, Time.time + t));
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        internal override bool alive => !destroyed;
        public Transform transform => (Transform)components[0];
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// No OnEnable or OnDisable is sent here, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake waits for the next Engine.Step here, unlike Unity, where AddComponent and
            // Instantiate run Awake at once on an active object.
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// An undefined tag just finds nothing here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        internal override bool alive => gameObject.alive;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.tag == tag;

        /// <summary>
        /// Inactive children are included here, unlike Unity's default, which skips them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() =>
            gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public int childCount => children.Count;

        // Keeps the world position and rotation when the parent changes.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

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

        public Vector3 eulerAngles => rotation.eulerAngles;

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine at once up to its first yield.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => Engine.coroutines.Remove(routine);

        public void StopAllCoroutines() => Engine.coroutines.RemoveAll(coroutine => coroutine.owner == this);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        float resumeTime;
        int yieldFrame;

        // Null waits for the next frame, WaitForSeconds for that much scaled game time.
        internal bool ready => Engine.frame > yieldFrame && Time.time >= resumeTime;

        internal void Resume()
        {
            if (!routine.MoveNext())
            {
                Engine.coroutines.Remove(this);
                return;
            }
            yieldFrame = Engine.frame;
            resumeTime = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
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

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
    }

    // The ground is the plane y = 0.
    public class CharacterController : Collider
    {
        public bool isGrounded { get; private set; }

        /// <summary>
        /// Passes through every collider and stops only at y = 0, unlike Unity's
        /// CharacterController, which colliders block.
        /// </summary>
        public void Move(Vector3 motion)
        {
            Vector3 next = transform.position + motion;
            isGrounded = next.y <= 0;
            next.y = Math.Max(next.y, 0);
            transform.position = next;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        float fallSpeed;

        internal void Fall()
        {
            // Falls without meeting colliders and lands on y = 0, unlike Unity, where gravity runs
            // in the physics step and bodies collide.
            fallSpeed += 9.81f * Time.deltaTime;
            Vector3 next = transform.position - Vector3.up * (fallSpeed * Time.deltaTime);
            if (next.y <= 0)
            {
                next.y = 0;
                fallSpeed = 0;
            }
            transform.position = next;
        }
    }

    public class Animator : Behaviour
    {
        // Made on the first set, so clones of a prefab never share one.
        Dictionary<string, int> integers;

        public void SetInteger(string name, int value) => (integers ??= new Dictionary<string, int>())[name] = value;
        public int GetInteger(string name) => integers?.GetValueOrDefault(name) ?? 0;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying;

        public void Play() => isPlaying = true;
    }
}
