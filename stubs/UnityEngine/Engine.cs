// Stand-in for the Unity engine: the host's handle (frames, keys, scenes, prefabs, reset) and the message loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the Unity player does, driven by the host: Frame runs one frame of messages, coroutines, physics
    /// and destruction. The game's code never names this class.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly List<Component> deferred = new List<Component>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int deferDepth;
        internal static bool inFrame;

        /// <summary>Exceptions thrown by the game's messages and coroutines (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// One frame: Time advances; pending Starts (and those of scripts that they add); if time runs: FixedUpdate,
        /// rigidbody motion, trigger and collision messages; Update; coroutines; LateUpdate; OnGUI; end-of-frame
        /// coroutines; due Destroys; then, if a scene load was asked for during the frame,
        /// the Starts still pending and the load.
        /// </summary>
        public static void Frame(float deltaSeconds)
        {
            Time.Advance(deltaSeconds);
            Input.NextFrame();
            inFrame = true;
            try
            {
                StartNew();
                if (Time.deltaTime > 0f)
                {
                    Broadcast("FixedUpdate");
                    Physics2D.Step(Time.deltaTime);
                }
                Broadcast("Update");
                RunCoroutines(false);
                Broadcast("LateUpdate");
                Event.current = Input.GuiEvent();
                Broadcast("OnGUI");
                Event.current = null;
                RunCoroutines(true);
                ProcessDestroys();
                if (SceneManager.IsLoadPending)
                {
                    // What this frame made starts before the load it asked for (a kept object's Start calls DontDestroyOnLoad).
                    StartNew();
                }
                coroutines.RemoveAll(c => c.done);
            }
            finally
            {
                inFrame = false;
            }
            SceneManager.LoadPending();
        }

        /// <summary>GetKeyDown sees the key on the next frame, GetKey while it is held.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        public static void ReleaseKey(KeyCode key)
        {
            Input.Release(key);
        }

        /// <summary>Input.mousePosition, in pixels from the bottom left.</summary>
        public static void SetMouse(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0f);
        }

        /// <summary>A scene for SceneManager.LoadScene; its build index is the registration order.</summary>
        public static void RegisterScene(string name, Action builder)
        {
            SceneManager.Register(name, builder);
        }

        public static void SetScreen(int width, int height, int refreshRate)
        {
            Screen.Set(width, height, refreshRate);
        }

        /// <summary>
        /// Makes the object an asset (a prefab): it and its children stay out of the scene (no messages, not
        /// found, kept across scene loads, inactive in hierarchy) and Object.Instantiate makes live copies.
        /// Mark it before adding components so that their Awake does not run.
        /// </summary>
        public static GameObject Prefab(GameObject go)
        {
            bool wasActive = go.activeInHierarchy;
            go.isPrefab = true;
            if (wasActive)
            {
                ActivationChanged(go, false);
            }
            return go;
        }

        /// <summary>Drops every object (without messages), coroutines, PlayerPrefs, scenes, keys, Time, settings and what the Steam and FMOD stand-ins keep.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
            }
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            deferred.Clear();
            deferDepth = 0;
            inFrame = false;
            Exceptions.Clear();
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            Event.current = null;
            PlayerPrefs.DeleteAll();
            SceneManager.Reset();
            Screen.Set(1920, 1080, 60);
            Physics2D.Reset();
            LayerMask.Reset();
            Application.Reset();
            Steamworks.SteamAPI.Reset();
            FMOD_StudioSystem.Reset();
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null)
            {
                e = t.InnerException;
            }
            Exceptions.Add(e);
            Console.Error.WriteLine(e);
        }

        private static void StartNew()
        {
            // Scripts that a Start adds are started too, before any Update.
            for (bool pending = true; pending; )
            {
                pending = false;
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (!b.started && Runs(b))
                    {
                        b.started = true;
                        Send(b, "Start");
                        pending = true;
                    }
                }
            }
        }

        private static MonoBehaviour[] Behaviours()
        {
            return components.FindAll(c => c is MonoBehaviour).ConvertAll(c => (MonoBehaviour)c).ToArray();
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.awakened && b.isEnabled && b.go.activeInHierarchy;
        }

        private static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && Runs(b))
                {
                    Send(b, message);
                }
            }
        }

        /// <summary>A message to every MonoBehaviour awake on an active object (OnLevelWasLoaded, OnApplicationQuit).</summary>
        internal static void SendToAll(string message, object arg = null)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.destroyed && b.awakened && b.go.activeInHierarchy)
                {
                    Send(b, message, arg);
                }
            }
        }

        /// <summary>The method a message would call: instance, any visibility, at most one parameter, most derived first.</summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            messages[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the message if the component has it; a returned IEnumerator runs as a coroutine.</summary>
        internal static void Send(Component c, string message, object arg = null)
        {
            MethodInfo m = FindMessage(c.GetType(), message);
            if (m == null)
            {
                return;
            }
            object result;
            try
            {
                result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (Exception e)
            {
                Report(e);
                return;
            }
            if (result is IEnumerator routine && c is MonoBehaviour b)
            {
                b.StartCoroutine(routine);
            }
        }

        /// <summary>Awake (once) then OnEnable, when the object is active; queued while a scene or a copy is being built.</summary>
        internal static void Activate(Component c)
        {
            if (deferDepth > 0)
            {
                deferred.Add(c);
                return;
            }
            if (c.destroyed || !c.go.activeInHierarchy)
            {
                return;
            }
            if (!c.awakened)
            {
                c.awakened = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.isEnabled && !b.enableSent && !c.destroyed && c.go.activeInHierarchy)
            {
                b.enableSent = true;
                Send(c, "OnEnable");
            }
        }

        internal static void FlushDeferred()
        {
            if (deferDepth == 0 && deferred.Count > 0)
            {
                Component[] queued = deferred.ToArray();
                deferred.Clear();
                foreach (Component c in queued)
                {
                    Activate(c);
                }
            }
        }

        private static void Deactivate(Component c)
        {
            if (c is Behaviour b && b.enableSent)
            {
                b.enableSent = false;
                Send(c, "OnDisable");
            }
            if (c is MonoBehaviour m)
            {
                StopCoroutines(m, null);
            }
        }

        /// <summary>OnEnable/OnDisable down the tree, skipping children that are inactive themselves.</summary>
        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (nowActive)
                {
                    Activate(c);
                }
                else
                {
                    Deactivate(c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.go.active)
                {
                    ActivationChanged(child.go, nowActive);
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)owner && (methodName == null || c.methodName == methodName))
                {
                    c.done = true;
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.AtEndOfFrame == endOfFrame && c.Ready && !c.owner.destroyed && c.owner.go.activeInHierarchy)
                {
                    c.Step();
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.elapsed + delay));
        }

        private static void ProcessDestroys()
        {
            List<KeyValuePair<Object, float>> due;
            while ((due = destroyQueue.FindAll(d => d.Value <= Time.elapsed)).Count > 0)
            {
                destroyQueue.RemoveAll(d => d.Value <= Time.elapsed);
                foreach (KeyValuePair<Object, float> d in due)
                {
                    DestroyNow(d.Key);
                }
            }
            Sweep();
        }

        /// <summary>OnDisable and OnDestroy (for what was awake), then the object and its tree count as null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.", obj);
                return;
            }
            var tree = new List<GameObject>();
            if (obj is GameObject go)
            {
                Collect(go, tree);
            }
            Component[] doomed = obj is Component single ? new[] { single } : AllComponents(tree);
            foreach (Component c in doomed)
            {
                Deactivate(c);
            }
            foreach (Component c in doomed)
            {
                if (c.awakened)
                {
                    Send(c, "OnDestroy");
                }
            }
            foreach (Component c in doomed)
            {
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
            }
            if (obj is GameObject root)
            {
                root.transform.parentT?.children.Remove(root.transform);
                root.transform.parentT = null;
            }
            obj.destroyed = true;
        }

        private static Component[] AllComponents(List<GameObject> tree)
        {
            var all = new List<Component>();
            foreach (GameObject g in tree)
            {
                all.AddRange(g.components);
            }
            return all.ToArray();
        }

        private static void Collect(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children)
            {
                Collect(child.go, tree);
            }
        }

        /// <summary>Removes destroyed objects from the engine's lists.</summary>
        internal static void Sweep()
        {
            objects.RemoveAll(o => o.destroyed);
            components.RemoveAll(c => c.destroyed);
        }
    }
}
