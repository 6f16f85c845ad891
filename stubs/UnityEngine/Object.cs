// Stand-in for UnityEngine's object model: Object (with Unity's null semantics for destroyed
// objects), GameObject, Component, Behaviour, MonoBehaviour, Transform and RectTransform.
// The engine's work behind these (lifecycle, coroutines, Invoke, destroy) is in Stubs.Runtime.
using System.Collections;
using System.Collections.Generic;
using Stubs;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        string nameValue;

        /// <summary>A component's name is its GameObject's.</summary>
        public string name
        {
            get { return this is Component c && c.go != null ? c.go.name : nameValue; }
            set
            {
                if (this is Component c && c.go != null) c.go.name = value;
                else nameValue = value;
            }
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        // A destroyed object compares equal to null and converts to false, as in Unity.
        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (other as Object);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Runtime.Instantiate(original, parent);
        }

        public static void Destroy(Object obj)
        {
            Runtime.Destroy(obj, 0);
        }

        public static void Destroy(Object obj, float t)
        {
            Runtime.Destroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Runtime.DontDestroyOnLoad(target);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Runtime.FindObjectOfType<T>();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool inScene;          // false for prefabs loaded by Resources.Load
        internal bool dontDestroyOnLoad;
        /// <summary>
        /// A plain internal field here, whereas Unity exposes tag as a public get/set property.
        /// </summary>
        internal string tag = "Untagged";
        readonly RectTransform rectTransform;

        /// <summary>
        /// Internal here, so game code cannot write new GameObject(name) as it can in Unity. Every
        /// object here also gets a RectTransform, whereas a new Unity GameObject gets a plain
        /// Transform.
        /// </summary>
        internal GameObject(string name)
        {
            this.name = name;
            rectTransform = new RectTransform();
            rectTransform.go = this;
            components.Add(rectTransform);
        }

        public Transform transform { get { return rectTransform; } }

        public bool activeSelf { get { return activeSelfValue; } }

        /// <summary>Active itself, all its parents active, and in the running scene (not a prefab).</summary>
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !inScene || !activeSelfValue) return false;
                var p = rectTransform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            Runtime.SetActive(this, value);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (!c.destroyed && c is T t) return t;
            }
            return default(T);
        }

        internal Component GetComponent(System.Type type)
        {
            foreach (var c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Runtime.AddComponent(this, typeof(T));
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Runtime.FindGameObjectWithTag(tag);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public Transform transform { get { return go.transform; } }

        public GameObject gameObject { get { return go; } }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && go != null) Runtime.EnabledChanged(mb);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Runtime.StartCoroutine(this, routine);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return Runtime.StartCoroutine(this, methodName, value);
        }

        public void StopAllCoroutines()
        {
            Runtime.StopAllCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            Runtime.Invoke(this, methodName, time, -1);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Runtime.Invoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            Runtime.CancelInvoke(this, methodName);
        }

        /// <summary>Prints nothing: there is no console.</summary>
        public static void print(object message)
        {
        }
    }

    /// <summary>
    /// Positions are kept simple: each transform has a local position, and its world position is
    /// its parent's world position plus the local one (rotation and scale do not compose).
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;
        internal Vector3 localEulerAnglesValue;
        internal Vector3 localScaleValue = new Vector3(1, 1, 1);

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.position + localPosition; }
            set { localPosition = parentValue == null ? value : value - parentValue.position; }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        public Vector3 eulerAngles
        {
            get { var e = parentValue == null ? localEulerAnglesValue : parentValue.eulerAngles + localEulerAnglesValue; return new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z)); }
            set { localEulerAnglesValue = parentValue == null ? value : value - parentValue.eulerAngles; }
        }

        /// <summary>An angle read back in 0..360, as Unity reads euler angles.</summary>
        static float Wrap(float a) { a %= 360f; return a < 0 ? a + 360f : a; }

        public Vector3 localEulerAngles
        {
            get { return localEulerAnglesValue; }
            set { localEulerAnglesValue = value; }
        }

        public Transform parent { get { return parentValue; } }

        public int childCount { get { return children.Count; } }

        /// <summary>Finds a descendant by a "a/b/c" path of names; inactive objects are found too.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.children)
                {
                    if (c.go.name == part) { next = c; break; }
                }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public int GetSiblingIndex()
        {
            return Runtime.GetSiblingIndex(this);
        }

        public void SetSiblingIndex(int index)
        {
            Runtime.SetSiblingIndex(this, index);
        }

        /// <summary>
        /// Adds axis times angle to the local euler angles. Unity turns the object by a quaternion
        /// about the axis in its own space, so the two agree only in simple cases such as turning
        /// about z alone.
        /// </summary>
        public void Rotate(Vector3 axis, float angle)
        {
            localEulerAnglesValue = localEulerAnglesValue + axis * angle;
        }

        /// <summary>
        /// Adds the translation to the local position as it stands; by default Unity's Translate
        /// moves along the object's own rotated axes.
        /// </summary>
        public void Translate(Vector3 translation)
        {
            localPosition = localPosition + translation;
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>The rect's size: 100 x 100 until Image.SetNativeSize sets it.</summary>
        internal Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>
        /// Read and written straight from the local position's x and y. Unity measures the pivot's
        /// anchored position from the anchors' reference point instead, so the two match only when
        /// that point lies on the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect { get { return new Rect(sizeDelta.x, sizeDelta.y); } }
    }
}
