// Stand-in for the engine's Matrix4x4: called members only.
namespace UnityEngine
{
    public struct Matrix4x4
    {
        internal float m00, m01, m02, m03;
        internal float m10, m11, m12, m13;
        internal float m20, m21, m22, m23;
        internal float m33;

        internal static Matrix4x4 identity
        {
            get { return TRS(Vector3.zero, Quaternion.identity, Vector3.one); }
        }

        // Translation, rotation and scale, applied to a point as scale, then rotation, then move.
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 x = q * new Vector3(s.x, 0f, 0f);
            Vector3 y = q * new Vector3(0f, s.y, 0f);
            Vector3 z = q * new Vector3(0f, 0f, s.z);
            Matrix4x4 m = new Matrix4x4();
            m.m00 = x.x; m.m01 = y.x; m.m02 = z.x; m.m03 = pos.x;
            m.m10 = x.y; m.m11 = y.y; m.m12 = z.y; m.m13 = pos.y;
            m.m20 = x.z; m.m21 = y.z; m.m22 = z.z; m.m23 = pos.z;
            m.m33 = 1f;
            return m;
        }
    }
}
