// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject): life cycle messages, activation, cloning and destruction as
// the engine does them, driven by UnityEngine.StandIn.Host.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        private string m_Name = string.Empty;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : (other == null && IsNull(this));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Clone(original, parent);
        }

        /// <summary>
        /// Unity only marks the object here, destroys it at the end of the current frame and sends
        /// OnDestroy. This stub removes it at once, so it compares equal to null straight after
        /// this call, and OnDestroy is never sent.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (IsNull(o))
            {
                return;
            }
            if (o is Component c)
            {
                // Unity refuses to destroy a Transform; this stub removes it like any other
                // component.
                c.gameObject.RemoveComponent(c);
            }
            else if (o is GameObject g)
            {
                g.DestroyHierarchy();
            }
            else
            {
                o.m_Destroyed = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject g in Host.Objects)
            {
                if (g.activeInHierarchy)
                {
                    T found = g.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        private readonly Transform m_Transform;
        private bool m_ActiveSelf = true;

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            // Unity gives a new GameObject a plain Transform; here every object gets a
            // RectTransform.
            m_Transform = new RectTransform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Host.Objects.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed)
                {
                    return false;
                }
                Transform t = m_Transform;
                while (t != null)
                {
                    if (!t.gameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                    t = t.parent;
                }
                return true;
            }
        }

        public bool CompareTag(string t)
        {
            return tag == t;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (activeInHierarchy)
            {
                Host.Activate(c);
            }
        }

        internal void RemoveComponent(Component c)
        {
            if (c.m_Awoken && c is Behaviour b && b.enabled && activeInHierarchy)
            {
                Host.Send(c, "OnDisable");
            }
            Host.StopCoroutines(c);
            m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T found)
                {
                    result.Add(found);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            Transform t = m_Transform;
            while (t != null)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
                t = t.parent;
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            if (wasActive != activeInHierarchy)
            {
                Host.PropagateActivation(this, value);
            }
        }

        /// <summary>
        /// Calls the named method, private ones included, on every component of this object.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in m_Components.ToArray())
            {
                Host.Send(c, methodName, value);
            }
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject g in Host.Objects)
            {
                if (g.name == name && g.activeInHierarchy)
                {
                    return g;
                }
            }
            return null;
        }

        internal void DestroyHierarchy()
        {
            if (activeInHierarchy)
            {
                m_ActiveSelf = false;
                Host.PropagateActivation(this, false);
            }
            // Destroyed first, so nothing below wakes up when it is detached.
            m_Destroyed = true;
            foreach (Transform child in m_Transform.Children.ToArray())
            {
                child.gameObject.DestroyHierarchy();
            }
            m_Transform.SetParent(null);
            foreach (Component c in m_Components)
            {
                c.m_Destroyed = true;
            }
            Host.Objects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_Started;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set { m_GameObject.name = value; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string t)
        {
            return m_GameObject.CompareTag(t);
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }

    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (m_Awoken && m_GameObject != null && m_GameObject.activeInHierarchy)
                {
                    Host.Send(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Unity's CreateInstance also calls Awake and OnEnable on the new object; this one
            // only runs the constructor, non-public ones included.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal MonoBehaviour m_Owner;
        internal object m_Wait;
        internal float m_ResumeTime;
        internal int m_YieldFrame;
        internal bool m_Done;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
