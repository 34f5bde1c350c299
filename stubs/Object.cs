// Plain stand-in for Unity's engine (not Unity itself): objects, components and the transform
// hierarchy, with only the members that the game, the example and the tests call.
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
        internal bool destroyed;

        /// <summary>
        /// A destroyed object counts as false and as equal to null, as in the engine.
        /// </summary>
        public static implicit operator bool(Object obj) => !(obj is null) && !obj.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.destroys.Add((obj, Time.time + t));
        }

        /// <summary>
        /// Clones the whole hierarchy; fields of the clone's components that referred inside the
        /// original point at the clone's own parts.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = Copy(original, null, map);
            clone.name = original.name + "(Clone)";
            foreach (Object copy in map.Values)
            {
                for (Type type = copy.GetType(); copy is Component && type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(copy) is Object value && map.TryGetValue(value, out Object mapped))
                            field.SetValue(copy, mapped);
                    }
                }
            }
            Engine.Sync();
            return clone;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.All<T>().ToArray();

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(original.name) { tag = original.tag, layer = original.layer, active = original.active };
            map[original] = go;
            map[original.transform] = go.transform;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.Attach(parent);
            foreach (Component component in original.components)
            {
                if (component is Transform) continue;
                // MemberwiseClone copies every field, private and unserialized ones too, and
                // shares lists with the original. Unity's Instantiate copies only serialized
                // fields and gives them their own lists.
                Component copy = (Component)component.MemberwiseClone();
                if (copy is MonoBehaviour behaviour) behaviour.awoken = behaviour.onEnabled = behaviour.started = false;
                go.components.Add(copy);
                map[component] = copy;
            }
            foreach (Transform child in original.transform)
                Copy(child.gameObject, go.transform, map);
            return go;
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }
        internal bool active = true;
        internal List<Component> components = new List<Component>();

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Engine.Sync();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Engine.Sync();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
                if (component is T found) return found;
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>()
        {
            // Inactive children are searched too, unlike Unity, which skips them unless
            // includeInactive is passed.
            T found = GetComponent<T>();
            foreach (Transform child in transform)
                if (found == null) found = child.gameObject.GetComponentInChildren<T>();
            return found;
        }

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                Engine.Sync();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;

        /// <summary>
        /// Runs the routine to its first yield now; the frame resumes it until it ends or its
        /// behaviour is gone.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) Engine.coroutines.Add((this, routine));
            return new Coroutine();
        }
    }

    public sealed class Coroutine { }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Setting the parent keeps the world position and rotation.
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 keptPosition = position;
                Quaternion keptRotation = rotation;
                Attach(value);
                position = keptPosition;
                rotation = keptRotation;
                Engine.Sync();
            }
        }

        public void SetParent(Transform value, bool worldPositionStays)
        {
            if (worldPositionStays)
            {
                parent = value;
                return;
            }
            Attach(value);
            Engine.Sync();
        }

        internal void Attach(Transform value)
        {
            parentTransform?.children.Remove(this);
            parentTransform = value;
            value?.children.Add(this);
        }

        public Vector3 position
        {
            // Scale is not modeled, unlike Unity, where the parent's scale also multiplies
            // localPosition.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Only a direct child's name matches. Unity's Find also takes a slash-separated path.
        /// </summary>
        public Transform Find(string childName) => children.Find(child => child.gameObject.name == childName);
        public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class SerializeField : Attribute { }

    public sealed class HideInInspector : Attribute { }

    public sealed class SelectionBase : Attribute { }
}
