// Stand-in for UnityEngine.GUI, GUIStyle and GUIStyleState (Unity engine): OnGUI is never called; a label draws nothing.
namespace UnityEngine
{
    public static partial class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public partial class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public partial class GUIStyleState
    {
        public Color textColor { get; set; }
    }
}
