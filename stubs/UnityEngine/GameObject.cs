// Stand-in for the Unity engine: GameObject (components, activation, tags, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool keepOnLoad;
        internal bool isPrefab;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Engine.objects.Add(this);
            Attach(transform);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                Attach((Component)Activator.CreateInstance(t, true));
            }
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        /// <summary>
        /// Accepts any string. Unity throws when the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => active;

        public int layer { get; set; }

        /// <summary>Active itself and all its parents; objects under a prefab (see Engine.Prefab) never are.</summary>
        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.parentT;
                return active && (p == null ? !isPrefab : p.gameObject.activeInHierarchy);
            }
        }

        /// <summary>Active ignoring the prefab mark: the filter of the GetComponent(s)InChildren/InParent searches.</summary>
        internal bool ActiveChain => active && (transform.parentT == null || transform.parentT.gameObject.ActiveChain);

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            active = value;
            if (before != activeInHierarchy)
            {
                Engine.ActivationChanged(this, !before);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)Attach((Component)Activator.CreateInstance(typeof(T), true));
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            Engine.components.Add(c);
            Engine.Activate(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        /// <summary>
        /// Internal here, unlike Unity's public GameObject.GetComponents. Code outside this
        /// assembly reaches it only through Component.GetComponents.
        /// </summary>
        internal T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        /// <summary>Depth first from this object; objects that are inactive are skipped, like Unity's default.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            if (ActiveChain)
            {
                Collect(this, found);
            }
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, List<T> found)
        {
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children)
            {
                if (child.gameObject.active)
                {
                    Collect(child.gameObject, found);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentT)
            {
                if (t.gameObject.ActiveChain)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag simply matches nothing and gives an empty array. Unity throws for a
            // tag that is not defined.
            return Engine.objects.FindAll(go => !go.destroyed && go.tag == tag && go.activeInHierarchy).ToArray();
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        /// <summary>Calls the named method on every MonoBehaviour of this (active) object.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in components.ToArray())
                {
                    if (c is MonoBehaviour && Engine.FindMessage(c.GetType(), methodName) != null)
                    {
                        received = true;
                        Engine.Send(c, methodName, value);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!", this);
            }
        }
    }
}
