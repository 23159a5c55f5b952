// Stand-in for the engine's Screen: a phone held in landscape, 1280 by 720 pixels.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }
}
