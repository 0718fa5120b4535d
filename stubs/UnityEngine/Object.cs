// Stand-in for the Unity engine (see the README): objects, components, their life cycle and Instantiate.
// Plain: only what the game's scripts, the start and the tests call.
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

        // A destroyed object compares equal to null and converts to false, as in the engine.
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return a ? ReferenceEquals(a, b) : !b;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return base.Equals(o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object o)
        {
            Engine.destroyQueue.Add(o);
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            return Engine.Live<T>().FirstOrDefault();
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original, null);
            Transform root = (copy as GameObject ?? (copy as Component).gameObject).transform;
            root.position = position;
            root.rotation = rotation;
            return copy;
        }

        // Clones the whole tree with its components; fields that point into the original point at the clone's part.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent);
            if (parent)
            {
                copy.transform.position = parent.TransformPoint(source.transform.position);
            }
            foreach (MonoBehaviour script in map.Values.OfType<MonoBehaviour>())
            {
                for (Type type = script.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(script) is Object value && map.TryGetValue(value, out Object part))
                        {
                            field.SetValue(script, part);
                        }
                    }
                }
            }
            copy.Wake();
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { layer = source.layer, isStatic = source.isStatic };
            copy.activeSelf = source.activeSelf;
            copy.transform.position = source.transform.position;
            copy.transform.rotation = source.transform.rotation;
            copy.transform.localScale = source.transform.localScale;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                // A shallow copy: lists and arrays in script fields stay shared with the original,
                // unlike Unity, whose Instantiate gives the clone its own copies.
                Component part = (Component)c.MemberwiseClone();
                part.gameObject = copy;
                part.awoken = false;
                copy.components.Add(part);
                map[c] = part;
            }
            foreach (Transform child in source.transform.children)
            {
                Clone(child.gameObject, map).transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        public int layer;
        // The navmesh is baked from static geometry.
        public bool isStatic;
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            if (activeInHierarchy)
            {
                Enable(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            // The transform is not in components, so GetComponent<Transform>() returns null here,
            // unlike Unity, which returns the transform.
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return new T[0];
            }
            return components.OfType<T>().Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            // Deactivating sends no OnDisable here, unlike Unity; only a change from inactive to
            // active wakes anything.
            if (!wasActive)
            {
                Wake();
            }
        }

        // Awake once, then OnEnable, for every component of an object that has become active.
        internal void Wake()
        {
            if (!activeInHierarchy)
            {
                return;
            }
            components.ToList().ForEach(Enable);
            transform.children.ToList().ForEach(t => t.gameObject.Wake());
        }

        static void Enable(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Engine.Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled)
            {
                Engine.Send(c, "OnEnable");
            }
        }
    }

    public class Component : Object
    {
        internal bool awoken;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field: setting it sends no OnEnable or OnDisable here, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        // Runs to the first yield now, then steps once a frame, at its end.
        public void StartCoroutine(IEnumerator routine)
        {
            // Whatever the routine yields is ignored: it advances once per frame, so a wait such
            // as WaitForSeconds lasts one frame here, unlike in Unity.
            if (routine.MoveNext())
            {
                Engine.routines.Add((this, routine));
            }
        }

        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    // Positions are kept in world space: a child does not follow its parent.
    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public void SetParent(Transform value)
        {
            parent?.children.Remove(this);
            parent = value;
            value?.children.Add(this);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(localScale, point);
        }
    }
}
