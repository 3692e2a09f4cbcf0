// Stand-in for the Unity engine (UnityEngine): objects, components, behaviours and the transform
// hierarchy, with only the members that the game, the example and the tests call. Written from
// those calls; Engine (Engine.cs) keeps the scene and runs the messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        /// <summary>Copies the object with its children and components; the copy wakes at once.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Engine.Copy(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            if (copy.activeSelf)
            {
                Engine.Enable(copy);
            }
            return copy;
        }

        /// <summary>Takes effect at the end of the step.</summary>
        public static void Destroy(Object obj)
        {
            Engine.destroys.Add(obj);
        }

        internal Object Clone()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; private set; }
        internal List<Component> components = new List<Component>();

        /// <summary>New objects join the scene; Engine.Prefab takes a finished prefab out of it.</summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Used while a scene or prefab is built; the component wakes with its object.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (!wasActive && activeInHierarchy && Engine.objects.Contains(this))
            {
                Engine.Enable(this);
            }
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponentsInChildren<T>() => Engine.Tree(this).SelectMany(o => o.components.OfType<T>()).ToArray();

        /// <summary>Active objects only. "A/B" is a B whose parent is named A.</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.Split('/');
            return Engine.objects.FirstOrDefault(o => o.activeInHierarchy && IsAt(o.transform, path));
        }

        static bool IsAt(Transform t, string[] path)
        {
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.gameObject.name != path[i])
                {
                    return false;
                }
            }
            return true;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => gameObject.GetComponent(type);

        public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Runs to the first yield now; the rest follows in later steps.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(new Engine.Routine { owner = this, steps = routine });
        }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)Engine.Send(this, methodName));
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.repeats.Add(new Engine.Repeat { owner = this, method = methodName, next = Engine.time + time, rate = repeatRate });
        }
    }

    /// <summary>No scale: a child's world pose is its parent's pose applied to its own.</summary>
    public class Transform : Component, IEnumerable
    {
        Vector3 localPosition;
        Quaternion localRotation = Quaternion.identity;
        Transform parentTransform;
        List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
            set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        /// <summary>The value set is normalized first.</summary>
        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set
            {
                value = value.normalized;
                localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
            }
        }

        public Vector3 eulerAngles
        {
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        /// <summary>Keeps the world pose.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion turn = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
            rotation = relativeTo == Space.World ? turn * rotation : rotation * turn;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal void Detach()
        {
            parentTransform?.children.Remove(this);
            parentTransform = null;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }
}
