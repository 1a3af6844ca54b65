// Stand-in for the Unity engine: time, input, the application, scenes, and the frame that the host runs.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>One fixed step a frame.</summary>
        public const float deltaTime = 0.02f;
    }

    /// <summary>Reads a device whose state the host sets; Down and Up hold for the frame the state changed.</summary>
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), pressed = new HashSet<string>(), released = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetButton(string name) => held.Contains(name);

        public static bool GetButtonDown(string name) => pressed.Contains(name);

        public static bool GetButtonUp(string name) => released.Contains(name);

        public static float GetAxisRaw(string name) => axes.TryGetValue(name, out float value) ? value : 0;

        /// <summary>Host: holds or releases a button.</summary>
        public static void SetButton(string name, bool down)
        {
            if (down && held.Add(name))
            {
                pressed.Add(name);
            }
            if (!down && held.Remove(name))
            {
                released.Add(name);
            }
        }

        /// <summary>Host: sets an axis.</summary>
        public static void SetAxis(string name, float value) => axes[name] = value;

        internal static void EndFrame()
        {
            pressed.Clear();
            released.Clear();
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    /// <summary>The host's part: the objects, the frame and the scene loads.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(GameObject obj, int frame)> dying = new List<(GameObject, int)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static int frameCount { get; private set; }

        /// <summary>Bumped whenever an object, component, parent or active or enabled switch changes.</summary>
        internal static int changes;

        /// <summary>Makes obj a prefab: never updated, never seen by physics or Find, copied by Instantiate.</summary>
        public static GameObject Prefab(GameObject obj)
        {
            obj.prefab = true;
            changes++;
            return obj;
        }

        /// <summary>The live objects, active or not.</summary>
        public static List<GameObject> Live() => objects.FindAll(o => o.live);

        /// <summary>Destroys every object at once, prefabs too, and forgets the contacts.</summary>
        public static void Clear()
        {
            foreach (GameObject obj in objects)
            {
                obj.destroyed = true;
            }
            objects.Clear();
            dying.Clear();
            changes++;
            Physics2D.Clear();
        }

        /// <summary>Clears everything and builds the scene registered under name.</summary>
        public static void Load(string name)
        {
            Clear();
            SceneManager.Build(name);
        }

        /// <summary>
        /// One frame: Awake and Start, FixedUpdate, the physics step, Update, the animator clips, then the
        /// input edges cleared, due destroys and a pending scene load.
        /// </summary>
        public static void Frame()
        {
            StartAll();
            Each("FixedUpdate");
            Physics2D.Step();
            Each("Update");
            foreach (GameObject obj in Active())
            {
                obj.GetComponent<Animator>()?.Step();
            }
            Input.EndFrame();
            frameCount++;
            foreach ((GameObject obj, int frame) in dying.ToArray())
            {
                if (frame <= frameCount)
                {
                    dying.Remove((obj, frame));
                    Remove(obj);
                }
            }
            if (SceneManager.pending != null)
            {
                string name = SceneManager.pending;
                SceneManager.pending = null;
                Load(name);
            }
        }

        static List<GameObject> Active() => objects.FindAll(o => o.live && o.activeInHierarchy);

        static void StartAll()
        {
            bool started = true;
            while (started)
            {
                started = false;
                List<MonoBehaviour> fresh = new List<MonoBehaviour>();
                foreach (GameObject obj in Active())
                {
                    foreach (Component c in obj.components)
                    {
                        if (c is MonoBehaviour b && !b.started)
                        {
                            fresh.Add(b);
                        }
                    }
                }
                foreach (MonoBehaviour b in fresh)
                {
                    if (!b.awoken && !b.IsGone)
                    {
                        b.awoken = true;
                        Call(b, "Awake", null);
                    }
                }
                foreach (MonoBehaviour b in fresh)
                {
                    if (b.enabled && !b.IsGone)
                    {
                        b.started = true;
                        started = true;
                        Call(b, "Start", null);
                    }
                }
            }
        }

        static void Each(string message)
        {
            foreach (GameObject obj in Active())
            {
                foreach (Component c in obj.components.ToArray())
                {
                    if (c is MonoBehaviour b && b.started && b.enabled && obj.live && obj.activeInHierarchy)
                    {
                        Call(b, message, null);
                    }
                }
            }
        }

        /// <summary>Calls the named method, the script's own and usually private, on every script of obj.</summary>
        internal static void Send(GameObject obj, string message, object arg)
        {
            foreach (Component c in obj.components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    Call(b, message, arg);
                }
            }
        }

        static void Call(MonoBehaviour b, string message, object arg)
        {
            Type type = b.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                methods[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(b, arg == null ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                // As in the engine, a script's exception is logged and the frame goes on.
                Console.Error.WriteLine($"{type.Name}.{message}: {e.InnerException}");
            }
        }

        internal static void Destroy(GameObject obj, float seconds)
        {
            dying.Add((obj, frameCount + (int)Math.Ceiling(seconds / Time.deltaTime - 1e-4)));
        }

        static void Remove(GameObject obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            obj.transform.parent?.children.Remove(obj.transform);
            foreach (Transform child in obj.transform.children.ToArray())
            {
                Remove(child.gameObject);
            }
            obj.destroyed = true;
            changes++;
            objects.Remove(obj);
            Physics2D.all.RemoveAll(c => ReferenceEquals(c.gameObject, obj));
        }

        /// <summary>Copies obj with its children and components; fields that point into the copy are mapped onto it.</summary>
        internal static GameObject Copy(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(original, null, map);
            foreach (Object made in map.Values)
            {
                if (made is Component c && !(c is Transform))
                {
                    for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    {
                        foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            if (field.GetValue(c) is Object target && map.TryGetValue(target, out Object mapped))
                            {
                                field.SetValue(c, mapped);
                            }
                        }
                    }
                }
            }
            return copy;
        }

        static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            if (parent != null)
            {
                copy.transform.AttachCopy(parent);
            }
            foreach (Component c in original.components)
            {
                if (!(c is Transform))
                {
                    Component made = c.Clone();
                    made.gameObject = copy;
                    copy.components.Add(made);
                    map[c] = made;
                    if (made is Collider2D col)
                    {
                        Physics2D.all.Add(col);
                    }
                }
            }
            foreach (Transform child in original.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string active;
        internal static string pending;

        /// <summary>Host: the builder of a scene, run each time the scene is loaded.</summary>
        public static void Register(string name, Action build) => scenes[name] = build;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>At the end of the frame every live object is destroyed and the scene is built again.</summary>
        public static void LoadScene(string name) => pending = name;

        internal static void Build(string name)
        {
            active = name;
            scenes[name]();
        }
    }
}
