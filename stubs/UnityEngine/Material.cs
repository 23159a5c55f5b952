// Stand-in for the engine's Material: the named colour, texture and offset properties that a
// shader would read. An unset colour is white, as a blank material draws.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

        internal Material()
        {
        }

        /// <summary>
        /// This copy constructor is internal, so scripts cannot copy a material with new. Unity's
        /// Material has a public constructor for that.
        /// </summary>
        internal Material(Material source)
        {
            name = source.name + " (Instance)";
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public void SetColor(string propertyName, Color color)
        {
            m_Colors[propertyName] = color;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get
            {
                Texture t;
                return m_Textures.TryGetValue("_MainTex", out t) ? t : null;
            }
            set { m_Textures["_MainTex"] = value; }
        }

        public Vector2 mainTextureOffset
        {
            get
            {
                Vector2 v;
                return m_Offsets.TryGetValue("_MainTex", out v) ? v : Vector2.zero;
            }
            set { m_Offsets["_MainTex"] = value; }
        }

        // The texture's tiling; unset, it is drawn once.
        public Vector2 mainTextureScale
        {
            get
            {
                Vector2 v;
                return m_Scales.TryGetValue("_MainTex", out v) ? v : Vector2.one;
            }
            set { m_Scales["_MainTex"] = value; }
        }
    }
}
