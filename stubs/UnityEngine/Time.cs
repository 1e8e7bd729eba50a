// Stand-in for the Unity engine: Time (frame clock driven by Engine.Frame; timeScale scales deltaTime).
namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Scaled seconds since the start (Unity's Time.time; src does not read it).</summary>
        internal static float elapsed;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        /// <summary>The sum of the frames' unscaled seconds, so runs are repeatable.</summary>
        public static float realtimeSinceStartup { get; private set; }

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            realtimeSinceStartup += seconds;
            deltaTime = seconds * timeScale;
            elapsed += deltaTime;
        }

        internal static void Reset()
        {
            elapsed = 0f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
            realtimeSinceStartup = 0f;
        }
    }
}
