// Stand-in for the engine's renderers: what a renderer would draw with and where it sorts. They
// draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        [SerializeField] internal Material m_Material;
        private bool m_OwnMaterial;

        // The renderer's own copy of its material, made on first use, as the engine does.
        public Material material
        {
            get
            {
                if (!m_OwnMaterial)
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material();
                    m_OwnMaterial = true;
                }
                return m_Material;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class LineRenderer : Renderer
    {
        // Two points by default, as the engine gives a new line.
        [SerializeField] internal Vector3[] m_Positions = new Vector3[2];
        [SerializeField] internal Color m_StartColor = Color.white;
        [SerializeField] internal Color m_EndColor = Color.white;

        public void SetColors(Color start, Color end)
        {
            m_StartColor = start;
            m_EndColor = end;
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }
    }
}
