// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, transforms and
// scripts. A plain stand-in of what SoundBox calls, not a rebuild of the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public class Object
    {
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] private string m_Name;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.m_Destroyed;
            bool bNull = (object)b == null || b.m_Destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            // This compares references only, so a destroyed object never equals null here, unlike
            // Unity, where it does. Use == for that test.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            var source = GameObjectOf(original);
            return Instantiate(original, source.transform.position, source.transform.rotation);
        }

        /// <summary>
        /// Copies the whole hierarchy with its serialized state to the scene root, then wakes it.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = GameObjectOf(original);
            var copy = source.Clone(null);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = position;
            copy.transform.localRotation = rotation;
            if (copy.activeInHierarchy)
            {
                Host.Activate(copy);
            }
            return original is GameObject ? copy as T : copy.m_Components[source.m_Components.IndexOf(original as Component)] as T;
        }

        public static void Destroy(Object obj)
        {
            // Only a GameObject can be passed here. A component throws an invalid cast, unlike
            // Unity, which removes just that component.
            Host.s_ToDestroy.Add((GameObject)obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            // As with Destroy, a component throws an invalid cast here, unlike Unity, which
            // removes just the component.
            Host.DestroyNow((GameObject)obj);
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObjectOf(obj).transform.root.gameObject.m_Kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Components on active objects of the loaded scene and of those kept through loads, in
        /// hierarchy order; prefabs are in no scene.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Host.s_Roots.ToArray().SelectMany(root => root.transform.GetComponentsInChildren<T>()).ToArray();
        }

        private static GameObject GameObjectOf(Object obj)
        {
            return obj as GameObject ?? ((Component)obj).gameObject;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_Asset;
        [NonSerialized] internal bool m_Kept;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Host.s_Roots.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)m_Components[0]; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool InScene
        {
            get { return !m_Destroyed && !transform.root.gameObject.m_Asset; }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Host.Changed(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = Attach((T)Activator.CreateInstance(typeof(T), true));
            if (activeInHierarchy)
            {
                Host.Activate(this);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        internal T Attach<T>(T component) where T : Component
        {
            component.m_AttachedTo = this;
            m_Components.Add(component);
            return component;
        }

        /// <summary>
        /// Engine components copy their settings; scripts copy the fields the engine serializes
        /// (public or [SerializeField], not [NonSerialized]). References are kept as they are.
        /// </summary>
        internal GameObject Clone(Transform parent)
        {
            var copy = new GameObject(name) { m_ActiveSelf = m_ActiveSelf };
            for (int i = 0; i < m_Components.Count; i++)
            {
                var source = m_Components[i];
                var target = i == 0 ? copy.transform : copy.Attach((Component)Activator.CreateInstance(source.GetType(), true));
                for (var type = source.GetType(); type != typeof(Component) && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool serialized = type.Namespace == "UnityEngine" || field.IsPublic || field.IsDefined(typeof(SerializeField));
                        if (serialized && !field.IsDefined(typeof(NonSerializedAttribute)) && !field.IsInitOnly)
                        {
                            var value = field.GetValue(source);
                            field.SetValue(target, value is Array array ? array.Clone() : value);
                        }
                    }
                }
            }
            copy.transform.SetParent(parent, false);
            foreach (var child in transform.m_Children)
            {
                child.gameObject.Clone(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_AttachedTo;

        public GameObject gameObject
        {
            get { return m_AttachedTo; }
        }

        public Transform transform
        {
            get { return m_AttachedTo.transform; }
        }

        public override string name
        {
            get { return m_AttachedTo.name; }
            set { m_AttachedTo.name = value; }
        }

        public T GetComponent<T>()
        {
            return m_AttachedTo.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return m_AttachedTo.m_Components.OfType<T>().ToArray();
        }

        /// <summary>
        /// Itself, then its children depth first; active objects only.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var component = t.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return default(T);
        }

        private static void Collect<T>(Transform t, List<T> found)
        {
            if (t.gameObject.activeInHierarchy)
            {
                found.AddRange(t.gameObject.m_Components.OfType<T>());
                foreach (var child in t.m_Children)
                {
                    Collect(child, found);
                }
            }
        }
    }

    public enum Space
    {
        World,
        Self
    }

    public sealed class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();

        /// <summary>
        /// Setting it keeps the world position and rotation.
        /// </summary>
        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return m_Parent == null ? this : m_Parent.root; }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var scale = lossyScale;
            return new Vector3(Divide(local.x, scale.x), Divide(local.y, scale.y), Divide(local.z, scale.z));
        }

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : rotation * translation;
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }

        internal void SetParent(Transform value, bool keepWorld)
        {
            bool was = gameObject.activeInHierarchy;
            var worldPosition = position;
            var worldRotation = rotation;
            if (m_Parent == null)
            {
                Host.s_Roots.Remove(gameObject);
            }
            else
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = value;
            if (value == null)
            {
                Host.s_Roots.Add(gameObject);
            }
            else
            {
                value.m_Children.Add(this);
            }
            if (keepWorld)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            Host.Changed(gameObject, was);
        }

        private static float Divide(float value, float scale)
        {
            return scale == 0f ? 0f : value / scale;
        }
    }

    public class MonoBehaviour : Component
    {
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_On;
        [NonSerialized] internal bool m_Started;

        /// <summary>
        /// Runs the routine at once up to its first yield; an inactive object starts none.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Host.s_Coroutines.Add(coroutine);
            Host.Advance(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine.m_Done = true;
            }
        }

        public void StopAllCoroutines()
        {
            Host.StopCoroutines(this);
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal bool m_Done;
        internal int m_Frame;
        internal double m_ResumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }
}
