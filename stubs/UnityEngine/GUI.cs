// Stand-in for the engine's immediate-mode GUI and gizmos. Nothing is drawn, and no pointer is
// ever over a control, so a button is never pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color backgroundColor = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static void Label(Rect position, string text)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
    }

    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
