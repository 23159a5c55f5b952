// Stand-in for the engine's GameObject: activity, tag, layer, components and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_KeepOnLoad;
        // A loaded prefab is an asset: it is never awoken or updated, only copied.
        internal bool m_IsAsset;
        private Transform m_Transform;

        /// <summary>
        /// In this stub any string can be set as the tag, and CompareTag just compares strings.
        /// Unity accepts only tags defined in the project and reports an error for others.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept here. Unity accepts only layers 0 to 31 and reports an error for others.
        /// </summary>
        public int layer;

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asset)
                PlayerLoop.Register(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_Destroyed)
                        return false;
                return true;
            }
        }

        // The engine's old shortcuts to the object's components.
        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Rigidbody2D rigidbody2D
        {
            get { return GetComponent<Rigidbody2D>(); }
        }

        public bool CompareTag(string other)
        {
            return tag == other;
        }

        public void SetActive(bool value)
        {
            if (value == m_ActiveSelf)
                return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            if (wasActive != activeInHierarchy)
                PlayerLoop.ActiveChanged(this, !wasActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (!m_IsAsset)
                PlayerLoop.ComponentAdded(c);
            return c;
        }

        // The engine's old form: the component type by its name.
        public Component AddComponent(string className)
        {
            Type type = Resources.FindType(className);
            if (type == null)
            {
                Debug.LogError("AddComponent asking for invalid class name '" + className + "'");
                return null;
            }
            return AddComponent(type);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    return c;
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (c.GetType().Name == type && !c.m_Destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            Collect(typeof(T), found, true, false);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(typeof(T), found, false, includeInactive);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(typeof(T), found, false, includeInactive);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy)
                    continue;
                object c = t.m_GameObject.GetComponent(typeof(T));
                if (c != null)
                    return (T)c;
            }
            return default(T);
        }

        // This object first, then its children depth first, in hierarchy order; inactive objects
        // only where asked.
        private void Collect<T>(Type type, List<T> found, bool selfOnly, bool includeInactive)
        {
            if (!selfOnly && !includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    found.Add((T)(object)c);
            if (selfOnly)
                return;
            foreach (Transform child in m_Transform.m_Children)
                child.m_GameObject.Collect(type, found, false, includeInactive);
        }

        // Finds an active object by name, or by a path of names from a root object.
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in PlayerLoop.SceneObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
                    continue;
                Transform t = go.m_Transform;
                int i = parts.Length - 2;
                for (; i >= 0 && t.m_Parent != null && t.m_Parent.name == parts[i]; i--)
                    t = t.m_Parent;
                if (i < 0 && (!name.StartsWith("/") || t.m_Parent == null))
                    return go;
            }
            return null;
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Send(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (GameObject go in Subtree())
                if (go.activeInHierarchy)
                    received |= go.Send(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        internal List<GameObject> Subtree()
        {
            List<GameObject> all = new List<GameObject> { this };
            for (int i = 0; i < all.Count; i++)
                foreach (Transform child in all[i].m_Transform.m_Children)
                    all.Add(child.m_GameObject);
            return all;
        }

        // Calls the named method on every script of this object; disabled scripts receive it too,
        // as in the engine.
        private bool Send(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed)
                    continue;
                MethodInfo m = PlayerLoop.FindMessage(c.GetType(), methodName, value != null);
                if (m == null)
                    continue;
                received = true;
                object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
                PlayerLoop.Call((MonoBehaviour)c, m, args);
            }
            return received;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
