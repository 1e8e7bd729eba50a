// Stand-in for the Unity engine: Object (identity, destroyed-is-null, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        private readonly int id = ++nextId;
        internal bool destroyed;

        public Object()
        {
        }

        public virtual string name { get; set; }

        public int GetInstanceID()
        {
            return id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return id;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        /// <summary>Like Unity: a destroyed object compares equal to null and converts to false.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        /// <summary>Marks the object; it is torn down at the end of the frame (or after t seconds of scaled time).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj))
            {
                Engine.ScheduleDestroy(obj, t);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            // The flag is set on any object, child or root; Unity applies DontDestroyOnLoad only
            // to root GameObjects and logs a warning for one that has a parent.
            if (!IsNull(go))
            {
                go.keepOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }

        /// <summary>Components of type T on live objects that are active in the hierarchy.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            // Only components are searched, so asking for GameObject finds nothing here, while
            // Unity returns the active GameObjects.
            foreach (Component c in Engine.components)
            {
                if (c is T t && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Deep copy of a GameObject tree (or of the tree holding a component; other assets are not copied). Fields of the components are copied;
        /// references to objects inside the copied tree point at the copies. Awake/OnEnable then run on the copies.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            // Anything but a GameObject or a component fails this cast and throws, whereas Unity's
            // Instantiate also clones other objects such as a ScriptableObject.
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Engine.deferDepth++;
            try
            {
                GameObject clone = CloneTree(source, null, map);
                clone.name = source.name + "(Clone)";
                clone.transform.localPosition = source.transform.position;
                clone.transform.localRotation = source.transform.rotation;
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                {
                    if (pair.Key is Component from && !(from is Transform))
                    {
                        CopyFields(from, pair.Value, from.GetType(), map);
                    }
                }
                return (T)map[original];
            }
            finally
            {
                Engine.deferDepth--;
                Engine.FlushDeferred();
            }
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name);
            map[source] = go;
            map[source.transform] = go.transform;
            go.tag = source.tag;
            go.layer = source.layer;
            go.active = source.active;
            go.transform.parentT = parent;
            parent?.children.Add(go.transform);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    if (c is Behaviour b)
                    {
                        ((Behaviour)copy).isEnabled = b.isEnabled;
                    }
                    map[c] = go.Attach(copy);
                }
            }
            foreach (Transform child in source.transform.children)
            {
                CloneTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        private static readonly HashSet<Type> engineBases = new HashSet<Type>
        {
            typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour)
        };

        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && !engineBases.Contains(t); t = t.BaseType)
            {
                // Every instance field is copied, private and readonly ones too, while Unity
                // copies only public or [SerializeField] fields that are not readonly and leaves
                // the rest at the values the new instance gets on construction.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(from);
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && Copyable(value))
                    {
                        f.SetValue(to, CopyValue(value, map));
                    }
                }
            }
        }

        /// <summary>
        /// Values that Unity would serialize; anything else (delegates, dictionaries, plain classes) keeps the copy's
        /// own value. Engine values (Vector3, AnimationCurve...) are taken as they are.
        /// </summary>
        private static bool Copyable(object v)
        {
            if (v == null || v is Object || v is string || v is Array || v is IList)
            {
                return true;
            }
            Type t = v.GetType();
            return t.IsValueType || t.Namespace == "UnityEngine" || (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && !t.FullName.StartsWith("System."));
        }

        private static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || (!t.IsArray && t.Namespace == "UnityEngine"))
            {
                return v;
            }
            if (t.IsValueType)
            {
                CopyFields(v, v, t, map);
                return v;
            }
            // Repeated references to one array, list or plain serializable object share one copy
            // here; Unity serializes such values inline, so each field would get a copy of its
            // own.
            if (map.TryGetValue(v, out object done))
            {
                return done;
            }
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = copy;
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return copy;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                map[v] = copy;
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (Copyable(v) && !(v is IList))
            {
                object copy = Activator.CreateInstance(t, true);
                map[v] = copy;
                CopyFields(v, copy, t, map);
                return copy;
            }
            return v;
        }
    }
}
