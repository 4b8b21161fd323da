// Stand-in for the Unity engine (not Unity): objects, the loaded scene's hierarchy and components.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static Object FindObjectOfType(System.Type type)
        {
            return GameObject.Active().SelectMany(o => o.components).FirstOrDefault(type.IsInstanceOfType);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.Active().SelectMany(o => o.components).OfType<T>().ToArray();
        }

        public static GameObject Instantiate(GameObject original)
        {
            // The copy keeps the original's name; Unity's Instantiate adds "(Clone)" to it.
            GameObject copy = new GameObject(original.name);
            copy.SetActive(original.activeSelf);
            copy.transform.position = original.transform.position;
            foreach (Component component in original.components)
            {
                copy.components.Add(component.CopyTo(copy));
            }
            foreach (Transform child in original.transform)
            {
                Instantiate(child.gameObject).transform.parent = copy.transform;
            }
            return copy;
        }

        // Takes the object out of the scene at once (Unity waits for the frame's end).
        public static void Destroy(Object obj)
        {
            // Only a GameObject is removed. A component passed here stays, where Unity would
            // remove that component.
            if (obj is GameObject gameObject)
            {
                foreach (GameObject destroyed in gameObject.SelfAndChildren(false))
                {
                    destroyed.destroyed = true;
                }
                gameObject.transform.parent = null;
            }
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool destroyed;

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            roots.Add(this);
        }

        public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            // The Transform is not among the components, so GetComponent<Transform>() gives null,
            // unlike Unity, which gives the transform.
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return SelfAndChildren(false).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            // Only a plain name matches; Unity's Find also takes a path such as "Parent/Child".
            return Active().FirstOrDefault(o => o.name == name);
        }

        // Every object of the scene that is active in the hierarchy, parents before their children.
        internal static IEnumerable<GameObject> Active()
        {
            return roots.ToArray().SelectMany(root => root.SelfAndChildren(true));
        }

        internal IEnumerable<GameObject> SelfAndChildren(bool activeOnly)
        {
            if (activeOnly && !activeSelf)
            {
                return Enumerable.Empty<GameObject>();
            }
            return transform.children.ToArray().SelectMany(child => child.gameObject.SelfAndChildren(activeOnly)).Prepend(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        /// <summary>
        /// Each position stands alone: moving a parent does not move its children, unlike Unity's
        /// world position.
        /// </summary>
        public Vector3 position { get; set; }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                GameObject.roots.Remove(gameObject);
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
                else if (!gameObject.destroyed)
                {
                    GameObject.roots.Add(gameObject);
                }
            }
        }

        // Turns the position about the axis through the point.
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            double length = System.Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            double kx = axis.x / length, ky = axis.y / length, kz = axis.z / length;
            double vx = position.x - point.x, vy = position.y - point.y, vz = position.z - point.z;
            double cos = System.Math.Cos(angle * System.Math.PI / 180), sin = System.Math.Sin(angle * System.Math.PI / 180);
            double along = (kx * vx + ky * vy + kz * vz) * (1 - cos);
            position = new Vector3(
                (float)(point.x + vx * cos + (ky * vz - kz * vy) * sin + kx * along),
                (float)(point.y + vy * cos + (kz * vx - kx * vz) * sin + ky * along),
                (float)(point.z + vz * cos + (kx * vy - ky * vx) * sin + kz * along));
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
        }
    }
}
