// Stand-in for the Unity engine: Component and Behaviour (the enabled flag with OnEnable/OnDisable).
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awakened;

        public GameObject gameObject => go;

        public Transform transform => go.transform;

        public override string name
        {
            // Null for a component with no GameObject, a state a Unity component never has.
            get => go?.name;
            set => go.name = value;
        }

        public string tag
        {
            get => go.tag;
            set => go.tag = value;
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return go.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return go.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return go.GetComponentsInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return go.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        internal bool enableSent;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (value && go != null)
                {
                    Engine.Activate(this);
                }
                else if (!value && enableSent)
                {
                    enableSent = false;
                    Engine.Send(this, "OnDisable");
                }
            }
        }
    }
}
