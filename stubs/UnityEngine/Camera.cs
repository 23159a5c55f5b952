// Stand-in for the engine's Camera: an orthographic camera looking down its transform's forward
// axis, filling the whole screen. It draws nothing; it maps screen points into the world.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int cullingMask = -1;

        // The first enabled camera tagged MainCamera, in an active object.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in PlayerLoop.SceneObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy)
                        continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.m_Enabled)
                        return c;
                }
                return null;
            }
        }

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        public float aspect
        {
            get { return (float)pixelWidth / pixelHeight; }
        }

        // World units per pixel: the view is twice orthographicSize high.
        private float UnitsPerPixel
        {
            get { return 2f * orthographicSize / pixelHeight; }
        }

        // The screen point's z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float k = UnitsPerPixel;
            Vector3 local = new Vector3((position.x - pixelWidth * 0.5f) * k, (position.y - pixelHeight * 0.5f) * k, position.z);
            return transform.position + transform.rotation * local;
        }
    }
}
