// Stand-in for UnityEngine.UI.Text (Unity UI) and UnityEngine.TextGenerator: a plain layout in which
// every character is half the font size wide and every line one font size high.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct TextGenerationSettings
    {
        public int fontSize;
        public Vector2 generationExtents;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public float height;
        public float topY;
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
        public float charWidth;
    }

    public class TextGenerator
    {
        public readonly List<UILineInfo> lines = new List<UILineInfo>();

        // One entry per character and one after the last, for the cursor at the end.
        public readonly List<UICharInfo> characters = new List<UICharInfo>();

        // Lines break after '\n' and before a character that would pass the width of the extents.
        public bool Populate(string str, TextGenerationSettings settings)
        {
            lines.Clear();
            characters.Clear();
            float width = settings.generationExtents.x, height = settings.fontSize, x = 0;
            void NewLine(int start)
            {
                lines.Add(new UILineInfo { startCharIdx = start, height = height, topY = -height * lines.Count });
                x = 0;
            }
            NewLine(0);
            for (var i = 0; i <= str.Length; i++)
            {
                var charWidth = i < str.Length && str[i] != '\n' ? settings.fontSize * 0.5f : 0;
                if (width > 0 && x > 0 && x + charWidth > width) NewLine(i);
                characters.Add(new UICharInfo { cursorPos = new Vector2(x, lines[lines.Count - 1].topY), charWidth = charWidth });
                x += charWidth;
                if (i < str.Length && str[i] == '\n') NewLine(i + 1);
            }
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string _text = "";

        public string text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public int fontSize { get; set; } = 14;

        public TextGenerator cachedTextGeneratorForLayout { get; } = new TextGenerator();

        public TextGenerationSettings GetGenerationSettings(Vector2 extents) =>
            new TextGenerationSettings { fontSize = fontSize, generationExtents = extents };

        // A dynamic font is laid out at the canvas scale.
        public float pixelsPerUnit
        {
            get
            {
                var canvas = GetComponentInParent<Canvas>();
                return canvas != null ? canvas.scaleFactor : 1;
            }
        }
    }
}
