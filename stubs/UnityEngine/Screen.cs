// Stand-in for the Unity engine: Screen and Resolution (the display the host sets with Engine.SetScreen).
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static bool fullScreen { get; set; }

        public static ScreenOrientation orientation { get; set; }

        /// <summary>The display's own mode.</summary>
        public static Resolution currentResolution { get; private set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        /// <summary>The display modes: here only the display's own.</summary>
        public static Resolution[] resolutions => new[] { currentResolution };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }

        internal static void Set(int width, int height, int refreshRate)
        {
            SetResolution(width, height, false);
            currentResolution = new Resolution { width = width, height = height, refreshRate = refreshRate };
            orientation = default;
        }
    }
}
