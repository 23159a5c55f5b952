// Stand-in for the engine's images: textures and sprites, blank placeholders of the art.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal Texture()
        {
        }
    }

    public sealed class Texture2D : Texture
    {
    }

    public sealed class Sprite : Object
    {
        internal Sprite()
        {
        }
    }
}
