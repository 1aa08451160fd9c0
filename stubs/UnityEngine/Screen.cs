// Stand-in for UnityEngine.Screen, Resolution, SleepTimeout, Cursor and CursorMode (Unity engine): a display of 1920x1080, full screen
// at the start as a player starts, that nothing is drawn on.
namespace UnityEngine
{
    public partial struct Resolution
    {
        public int width, height;
    }

    public static partial class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = -2;

        /// <summary>The display's modes, smallest first as in Unity; it starts in the largest.</summary>
        public static Resolution[] resolutions => new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 } };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static partial class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum CursorMode { Auto }

    public static partial class Cursor
    {
        /// <summary>There is no pointer to draw.</summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}
