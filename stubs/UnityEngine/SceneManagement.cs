// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes are builders that the host registers).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        private static Scene active;
        private static string pending;

        public static Scene GetActiveScene()
        {
            return active;
        }

        /// <summary>Inside a frame the load happens at the end of the frame (like Unity's next-frame load); outside, at once.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.inFrame)
            {
                pending = sceneName;
            }
            else
            {
                Load(sceneName);
            }
        }

        internal static void Register(string name, Action builder)
        {
            int index = scenes.FindIndex(s => s.Key == name);
            if (index >= 0)
            {
                scenes[index] = new KeyValuePair<string, Action>(name, builder);
            }
            else
            {
                scenes.Add(new KeyValuePair<string, Action>(name, builder));
            }
        }

        internal static bool IsLoadPending
        {
            get { return pending != null; }
        }

        internal static void LoadPending()
        {
            string name = pending;
            pending = null;
            if (name != null)
            {
                Load(name);
            }
        }

        /// <summary>
        /// Destroys the root objects not kept by DontDestroyOnLoad, runs the builder (Awake/OnEnable of what it made
        /// run once it returns, as for a loaded scene), then sends OnLevelWasLoaded(build index).
        /// </summary>
        private static void Load(string name)
        {
            int index = scenes.FindIndex(s => s.Key == name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered (Engine.RegisterScene).");
                return;
            }
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (!go.destroyed && go.transform.parentT == null && !go.keepOnLoad && !go.isPrefab)
                {
                    Engine.DestroyNow(go);
                }
            }
            Engine.Sweep();
            active = new Scene { name = name };
            Engine.deferDepth++;
            try
            {
                scenes[index].Value();
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
            finally
            {
                Engine.deferDepth--;
                Engine.FlushDeferred();
            }
            Engine.SendToAll("OnLevelWasLoaded", index);
        }

        internal static void Reset()
        {
            scenes.Clear();
            active = default;
            pending = null;
        }
    }
}
