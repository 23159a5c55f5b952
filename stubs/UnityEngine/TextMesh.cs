// Stand-in for the engine's text: TextMesh, fonts and their styles. Nothing is drawn; a font
// keeps the characters that have been put into its texture.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1
    }

    public enum TextAnchor
    {
        LowerRight = 8
    }

    public sealed class Font : Object
    {
        private readonly HashSet<string> m_InTexture = new HashSet<string>();

        internal Font()
        {
        }

        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
        {
            foreach (char c in characters)
                m_InTexture.Add(c + ":" + size + ":" + style);
        }
    }

    public sealed class TextMesh : Component
    {
        public string text = string.Empty;
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
    }
}
