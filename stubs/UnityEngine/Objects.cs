// Stand-in for the Unity engine: objects, components and transforms.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of every engine object; a destroyed object compares equal to null.</summary>
    public class Object
    {
        static int lastId;
        internal readonly int id = ++lastId;

        public virtual string name { get; set; }

        internal virtual bool IsGone => false;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.IsGone;

        public static bool operator ==(Object x, Object y) => IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && IsGone);
        public override int GetHashCode() => id;

        /// <summary>Copies a prefab or object with its children and components, live, at position, with no parent.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // Only a GameObject can be copied in this stub, and a component passed in throws
            // InvalidCastException. Unity accepts a component, copies its whole object and returns
            // the copy's component. The rotation argument is ignored here.
            GameObject copy = Engine.Copy((GameObject)(Object)original);
            copy.transform.position = position;
            return (T)(Object)copy;
        }

        /// <summary>Destroys a game object and its children at the end of the frame in which t seconds have passed.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            // A component passed in throws InvalidCastException in this stub, whereas Unity
            // destroys just that component.
            Engine.Destroy((GameObject)obj, t);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        bool active = true;
        internal bool prefab;
        internal bool destroyed;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
            Engine.changes++;
        }

        public Transform transform { get; }

        internal override bool IsGone => destroyed;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>In the scene: not destroyed and not part of a prefab.</summary>
        internal bool live => !destroyed && !transform.root.gameObject.prefab;

        public bool activeSelf => active;

        public void SetActive(bool value)
        {
            active = value;
            Engine.changes++;
        }

        public bool CompareTag(string value) => tag == value;

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake or OnEnable runs inside this call in this stub, while Unity runs them at
            // once on an active object.
            T component = new T { gameObject = this };
            components.Add(component);
            Engine.changes++;
            if (component is Collider2D col)
            {
                Physics2D.all.Add(col);
            }
            return component;
        }

        public T GetComponent<T>() => transform.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => transform.TryGetComponent(out component);

        public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();

        public static GameObject Find(string name)
        {
            foreach (GameObject obj in Engine.objects)
            {
                // The name is matched exactly in this stub, so a path containing '/' never
                // matches, whereas Unity walks such a name down the hierarchy.
                if (obj.name == name && obj.live && obj.activeInHierarchy)
                {
                    return obj;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public string tag
        {
            get => gameObject.tag;
            set => gameObject.tag = value;
        }

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        internal override bool IsGone => gameObject.destroyed;

        /// <summary>The copy Instantiate makes; fields that point into the copied hierarchy are mapped after.</summary>
        internal virtual Component Clone() => (Component)MemberwiseClone();

        public T GetComponent<T>()
        {
            foreach (Component c in gameObject.components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        /// <summary>Self first, then the children depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(new List<T>()).ToArray();

        List<T> GetComponentsInChildren<T>(List<T> found)
        {
            // Components on inactive objects are found too in this stub, while Unity's default
            // GetComponentsInChildren and GetComponentInChildren skip inactive objects.
            foreach (Component c in gameObject.components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in transform.children)
            {
                child.GetComponentsInChildren(found);
            }
            return found;
        }

        /// <summary>Self first, then up the parents.</summary>
        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too in this stub, while Unity's default
            // GetComponentInParent skips them.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                on = value;
                Engine.changes++;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        internal override Component Clone()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Clone();
            copy.awoken = false;
            copy.started = false;
            return copy;
        }
    }

    /// <summary>Position and scale with a parent; there is no rotation.</summary>
    public class Transform : Component
    {
        /// <summary>Bumped by every change of a position, scale or parent, so cached world values know they are old.</summary>
        internal static int version;

        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 local;
        Vector3 scale = new Vector3(1, 1, 1);
        Vector3 world;
        Vector3 worldScale;
        int seen = -1;

        public Vector3 localPosition
        {
            get => local;
            set
            {
                local = value;
                version++;
            }
        }

        public Vector3 localScale
        {
            get => scale;
            set
            {
                scale = value;
                version++;
            }
        }

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value);
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public Vector3 lossyScale
        {
            get
            {
                Refresh();
                return worldScale;
            }
        }

        /// <summary>World position: the parent's position plus the local position scaled by the parent.</summary>
        public Vector3 position
        {
            get
            {
                Refresh();
                return world;
            }
            set
            {
                if (parentTransform == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 origin = parentTransform.position;
                Vector3 by = parentTransform.lossyScale;
                // The parent's z scale is not applied to z here, whereas Unity scales all three
                // axes.
                localPosition = new Vector3((value.x - origin.x) / by.x, (value.y - origin.y) / by.y, value.z - origin.z);
            }
        }

        void Refresh()
        {
            if (seen == version)
            {
                return;
            }
            if (parentTransform == null)
            {
                world = local;
                worldScale = scale;
            }
            else
            {
                Vector3 by = parentTransform.lossyScale;
                // The parent's z scale is not applied to z here, whereas Unity scales all three
                // axes.
                world = parentTransform.position + new Vector3(local.x * by.x, local.y * by.y, local.z);
                worldScale = new Vector3(by.x * scale.x, by.y * scale.y, by.z * scale.z);
            }
            seen = version;
        }

        public Vector3 TransformPoint(Vector3 point) => position + new Vector3(point.x * lossyScale.x, point.y * lossyScale.y, point.z);

        /// <summary>Moves under another parent, or none, keeping the world position.</summary>
        public void SetParent(Transform newParent)
        {
            Vector3 at = position;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            version++;
            Engine.changes++;
            position = at;
        }

        internal void AttachCopy(Transform newParent)
        {
            parentTransform = newParent;
            newParent.children.Add(this);
            version++;
            Engine.changes++;
        }
    }
}
