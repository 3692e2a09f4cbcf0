// Stand-in host for the Unity engine: not part of Unity's API. It plays the engine's part for the
// example and the tests: builds the scene through the builder it is given, wakes it, runs fixed
// steps (Start, Update, FixedUpdate, triggers, coroutines, repeated invokes, destroys with
// OnDestroy, scene loads) and takes the player's keys, touches, mouse clicks and button presses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Routine { public MonoBehaviour owner; public IEnumerator steps; public double due; }
        internal class Repeat { public MonoBehaviour owner; public string method; public double next; public float rate; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> destroys = new List<Object>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<Repeat> repeats = new List<Repeat>();
        internal static double time;
        internal static bool loadPending;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static List<KeyCode> nextKeys = new List<KeyCode>();
        static List<Touch> nextTouches = new List<Touch>();
        static Action buildScene;
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The objects of the scene, prefabs left out.</summary>
        public static IReadOnlyList<GameObject> Objects => objects;

        /// <summary>Builds and wakes the scene; Application.LoadLevel builds it again with the same builder.</summary>
        public static void Start(Action build)
        {
            buildScene = build;
            time = 0;
            Load();
        }

        /// <summary>Takes a finished object and its children out of the scene, to be instantiated.</summary>
        public static void Prefab(GameObject prefab)
        {
            foreach (GameObject o in Tree(prefab))
            {
                objects.Remove(o);
            }
        }

        public static void Step(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                StepOnce();
            }
        }

        public static void Wait(float seconds)
        {
            Step((int)Math.Round(seconds / Time.deltaTime));
        }

        /// <summary>The key counts as released during the next step.</summary>
        public static void Key(KeyCode key)
        {
            nextKeys.Add(key);
        }

        /// <summary>A touch at screen x, halfway up, during the next step.</summary>
        public static void Touch(float x)
        {
            nextTouches.Add(new Touch { position = new Vector2(x, Screen.height / 2) });
        }

        /// <summary>Sends OnMouseDown to the object whose collider the ray through the point hits first; false when none is hit.</summary>
        public static bool Mouse(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            Collider first = null;
            float nearest = float.MaxValue;
            foreach (Collider c in Colliders())
            {
                // The hit comes no farther than the nearest one so far.
                if (c.Raycast(ray, out RaycastHit hit, nearest))
                {
                    first = c;
                    nearest = (hit.point - ray.origin).magnitude;
                }
            }
            if (first == null)
            {
                return false;
            }
            Message(first.gameObject, "OnMouseDown");
            EndOfStep();
            return true;
        }

        /// <summary>Presses the button at the path; false unless it is active, interactable and its nearest canvas is enabled.</summary>
        public static bool Click(string path)
        {
            Button button = GameObject.Find(path)?.GetComponent<Button>();
            Canvas canvas = null;
            for (Transform t = button?.transform; t != null && canvas == null; t = t.parent)
            {
                canvas = t.GetComponent<Canvas>();
            }
            if (button == null || !button.interactable || canvas == null || !canvas.enabled)
            {
                return false;
            }
            button.onClick.Invoke();
            EndOfStep();
            return true;
        }

        static void Load()
        {
            foreach (GameObject o in objects.ToList())
            {
                Destroyed(o);
            }
            objects.Clear();
            destroys.Clear();
            routines.Clear();
            repeats.Clear();
            touching.Clear();
            loadPending = false;
            buildScene();
            foreach (GameObject root in objects.Where(o => o.transform.parent == null).ToList())
            {
                if (root.activeSelf)
                {
                    Enable(root);
                }
            }
        }

        static void StepOnce()
        {
            time += Time.deltaTime;
            Input.keysUp = nextKeys;
            Input.touches = nextTouches;
            nextKeys = new List<KeyCode>();
            nextTouches = new List<Touch>();
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                Send(b, "Update");
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.enabled && b.gameObject.activeInHierarchy)
                {
                    Send(b, "FixedUpdate");
                }
            }
            Triggers();
            foreach (Routine r in routines.ToList())
            {
                if (r.due <= time + 1e-4)
                {
                    Resume(r);
                }
            }
            foreach (Repeat r in repeats.ToList())
            {
                if (r.next <= time + 1e-4 && !r.owner.gameObject.destroyed)
                {
                    r.next += r.rate;
                    Send(r.owner, r.method);
                }
            }
            Input.keysUp.Clear();
            Input.touches.Clear();
            EndOfStep();
        }

        /// <summary>Destroys what was marked, then builds the scene again if a load is pending.</summary>
        static void EndOfStep()
        {
            foreach (Object o in destroys.ToList())
            {
                if (o is Component c)
                {
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
                else if (o is GameObject go)
                {
                    go.transform.Detach();
                    foreach (GameObject d in Tree(go).ToList())
                    {
                        objects.Remove(d);
                        Destroyed(d);
                    }
                }
            }
            destroys.Clear();
            if (loadPending)
            {
                Load();
            }
        }

        /// <summary>Marks the object destroyed and sends OnDestroy to its behaviours that were awoken.</summary>
        static void Destroyed(GameObject o)
        {
            o.destroyed = true;
            foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().Where(b => b.awoken).ToList())
            {
                Send(b, "OnDestroy");
            }
        }

        /// <summary>OnTriggerEnter goes to both objects, once, when two colliders begin to overlap.</summary>
        static void Triggers()
        {
            List<Collider> colliders = Colliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    (Collider, Collider) pair = (colliders[i], colliders[j]);
                    if (pair.Item1.Overlaps(pair.Item2))
                    {
                        now.Add(pair);
                        if (!touching.Contains(pair))
                        {
                            entered.Add(pair);
                        }
                    }
                }
            }
            touching = now;
            foreach ((Collider a, Collider b) in entered)
            {
                if (a.enabled && b.enabled && !a.destroyed && !b.destroyed)
                {
                    Message(a.gameObject, "OnTriggerEnter", b);
                    Message(b.gameObject, "OnTriggerEnter", a);
                }
            }
        }

        static List<Collider> Colliders() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToList();

        static List<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled && b.awoken).ToList();

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform)
            {
                foreach (GameObject o in Tree(child.gameObject))
                {
                    yield return o;
                }
            }
        }

        /// <summary>Awake (once) and OnEnable for each active behaviour under an object that has just become active.</summary>
        internal static void Enable(GameObject root)
        {
            foreach (GameObject o in Tree(root).ToList())
            {
                foreach (Component c in o.components.ToList())
                {
                    if (!o.activeInHierarchy)
                    {
                        break;
                    }
                    if (c is ParticleSystem particles)
                    {
                        particles.startTime = time;
                    }
                    if (c is MonoBehaviour b)
                    {
                        if (!b.awoken)
                        {
                            b.awoken = true;
                            Send(b, "Awake");
                        }
                        if (b.enabled)
                        {
                            Send(b, "OnEnable");
                        }
                    }
                }
            }
        }

        /// <summary>Calls the named method, private ones too, if the behaviour has it.</summary>
        internal static object Send(MonoBehaviour b, string name, params object[] args)
        {
            if (!methods.TryGetValue((b.GetType(), name), out MethodInfo method))
            {
                method = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(b.GetType(), name)] = method;
            }
            return method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
        }

        static void Message(GameObject target, string name, params object[] args)
        {
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList())
            {
                Send(b, name, args);
            }
        }

        /// <summary>Runs a coroutine to its next yield: null waits one step, WaitForSeconds that much game time.</summary>
        internal static void Resume(Routine r)
        {
            routines.Remove(r);
            if (r.owner.gameObject.destroyed || !r.owner.gameObject.activeInHierarchy || !r.steps.MoveNext())
            {
                return;
            }
            r.due = time + (r.steps.Current is WaitForSeconds wait ? wait.seconds : Time.deltaTime / 2);
            routines.Add(r);
        }

        /// <summary>
        /// Copies an object, its children and their components field by field; references to parts of
        /// the original point to the copy's parts, lists are copied likewise, other references stay.
        /// </summary>
        internal static GameObject Copy(GameObject original)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (GameObject o in Tree(original))
            {
                map[o] = o.Clone();
                foreach (Component c in o.components)
                {
                    map[c] = c.Clone();
                }
            }
            foreach (object copy in map.Values)
            {
                for (Type t = copy.GetType(); t != null; t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(copy, Remap(f.GetValue(copy), map));
                    }
                }
            }
            GameObject root = (GameObject)map[original];
            root.transform.Detach();
            objects.AddRange(Tree(root));
            return root;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value != null && map.TryGetValue(value, out object copy))
            {
                return copy;
            }
            if (value is IList list && !(value is Array))
            {
                IList fresh = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    fresh.Add(Remap(item, map));
                }
                return fresh;
            }
            return value;
        }
    }
}
