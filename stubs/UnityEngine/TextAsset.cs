// Stand-in for the engine's TextAsset: a text file of the Resources folder, loaded whole.
namespace UnityEngine
{
    public sealed class TextAsset : Object
    {
        internal string m_Text = string.Empty;

        internal TextAsset()
        {
        }

        public string text
        {
            get { return m_Text; }
        }
    }
}
