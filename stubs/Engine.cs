// Stand-in for the game engine's object model (UnityEngine): objects, GameObjects, components,
// transforms, messages by name and the frame loop. Not the engine: only what the game's scripts
// and the start call, doing that work plainly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal static readonly List<Object> pendingDestroy = new List<Object>();

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            if (a is null || b is null)
                return (a is null || a.destroyed) && (b is null || b.destroyed);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, Quaternion.identity);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, position, rotation);

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is not null)
                pendingDestroy.Add(obj);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        // Clones the hierarchy, copies the components' public fields and points every reference to an
        // object inside the original hierarchy at its copy; the clone wakes at once.
        private static Object Clone(Object original, Vector3? position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            GameObject clone = Copy(source, copies);
            foreach (var pair in copies.Where(p => p.Key is Component).ToList())
            {
                for (Type type = pair.Key.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    {
                        if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                            continue;
                        object value = field.GetValue(pair.Key);
                        if (value is Object reference && copies.TryGetValue(reference, out Object copy))
                            value = copy;
                        field.SetValue(pair.Value, value);
                    }
                }
            }
            clone.name = source.name + "(Clone)";
            if (position.HasValue)
            {
                clone.transform.localPosition = position.Value;
                clone.transform.localRotation = rotation;
            }
            clone.Wake();
            return copies[original];
        }

        private static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(source.name);
            copy.activeSelf = source.activeSelf;
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component component in source.components.Where(c => c is not Transform))
                copies[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
            foreach (Transform child in source.transform.children)
                Copy(child.gameObject, copies).transform.SetParent(copy.transform, false);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            transform = (Transform)Attach(new Transform());
        }

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            // Sends Awake only. Unity also sends OnEnable here and adds any component named by
            // RequireComponent.
            T component = (T)Attach(Activator.CreateInstance<T>());
            if (activeInHierarchy)
                Engine.Wake(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.Where(c => c.gameObject.activeInHierarchy)
                .SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        /// <summary>
        /// Only wakes objects that have never woken. Unity also sends OnEnable when an object is
        /// activated and OnDisable when it is deactivated, which this stub never does.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        // Awake once for each component, the first time the object is active in the hierarchy.
        internal void Wake()
        {
            if (!activeInHierarchy)
                return;
            foreach (Component component in components.ToList())
                Engine.Wake(component);
            foreach (Transform child in transform.children.ToList())
                child.gameObject.Wake();
        }

        /// <summary>Calls the method of that name on each component, with the value where it takes one.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A component without the method is skipped silently. Unity's default SendMessage logs
            // an error when no component receives the message.
            foreach (Component component in components.ToList())
                Engine.Call(component, methodName, value);
        }
    }

    public class Component : Object
    {
        internal bool awake;
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        /// <summary>Keeps the world position, rotation and scale unless told otherwise.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScale = Vector3.Divide(worldScale, newParent == null ? Vector3.one : newParent.lossyScale);
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Transform FindChild(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parent == null ? inParent : parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parent == null ? point : parent.InverseTransformPoint(point);
            return Vector3.Divide(Quaternion.Inverse(localRotation) * (inParent - localPosition), localScale);
        }

        public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so AddComponent adds no required component, unlike Unity.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    public class HideInInspector : Attribute
    {
    }

    /// <summary>What the engine does between frames; the start calls <see cref="Step"/>.</summary>
    public static class Engine
    {
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // The most derived declaration of a message, private ones included.
        internal static void Call(Component component, string name, object value = null)
        {
            Type componentType = component.GetType();
            if (!methods.TryGetValue((componentType, name), out MethodInfo method))
            {
                for (Type type = componentType; method == null && type != null; type = type.BaseType)
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name);
                methods[(componentType, name)] = method;
            }
            try
            {
                method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Wake(Component component)
        {
            if (component.awake || component.destroyed)
                return;
            component.awake = true;
            Call(component, "Awake");
        }

        /// <summary>One frame: Start of new components, Update, LateUpdate, physics, deferred destroys.</summary>
        public static void Step(float seconds)
        {
            // What the start did between frames counts as done at the end of the last frame.
            DestroyPending();
            Time.deltaTime = seconds * Time.timeScale;
            List<Behaviour> live = GameObject.all.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Behaviour>()).Where(b => b.awake).ToList();
            foreach (Behaviour behaviour in live.Where(b => b.enabled && !b.started).ToList())
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (string message in new[] { "Update", "LateUpdate" })
                foreach (Behaviour behaviour in live)
                    if (behaviour.started && behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                        Call(behaviour, message);
            Physics2D.Step(Time.deltaTime);
            Input.touches = new Touch[0];
            Input.keysDown.Clear();
            DestroyPending();
        }

        private static void DestroyPending()
        {
            while (Object.pendingDestroy.Count > 0)
            {
                List<Object> doomed = Object.pendingDestroy.ToList();
                Object.pendingDestroy.Clear();
                doomed.ForEach(DestroyNow);
            }
        }

        /// <summary>Sends a message to every object, as the engine does on quit or pause.</summary>
        public static void Broadcast(string name, object value = null)
        {
            foreach (GameObject gameObject in GameObject.all.Where(g => g.activeInHierarchy).ToList())
                gameObject.SendMessage(name, value);
        }

        /// <summary>Unloads every object, so that the next scene starts alone.</summary>
        public static void Clear()
        {
            GameObject.all.Clear();
            Object.pendingDestroy.Clear();
            Physics2D.touching.Clear();
            Time.timeScale = 1;
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.children.ToList())
                    DestroyNow(child.gameObject);
                foreach (Component component in gameObject.components.ToList())
                    DestroyNow(component);
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                GameObject.all.Remove(gameObject);
            }
            else if (obj is Component component)
            {
                if (component.awake)
                    Call(component, "OnDestroy");
                if (component is not Transform)
                    component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
        }
    }
}
