// Stand-in for the engine's 2D physics: bodies, colliders, collisions and the queries. The
// queries test rays and areas against the box colliders of active objects (as world boxes,
// without rotation); the step that moves the bodies and sends the contact messages is in
// Physics2DStep.cs.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The layers of the project's settings, by number.
        private static readonly string[] s_Layers =
        {
            "Default", null, "Ignore Raycast", null, null, "UI", null, null, "Sheep", "SheepHalted", "FormationCollider"
        };

        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(s_Layers, layerName);
        }
    }

    // A body: its object and the children's colliders move together. A kinematic body moves only
    // by its velocity; a dynamic one also falls with gravity times its gravityScale and is pushed
    // by what it touches.
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public bool isKinematic;

        private float Angle
        {
            get { return transform.rotation.eulerAngles.z * Mathf.Deg2Rad; }
        }

        // A world point in the body's own space (its position and rotation, not its scale).
        public Vector2 GetPoint(Vector2 point)
        {
            Vector2 d = point - (Vector2)transform.position;
            float c = Mathf.Cos(Angle), s = Mathf.Sin(Angle);
            return new Vector2(c * d.x + s * d.y, -s * d.x + c * d.y);
        }

        public Vector2 GetRelativePoint(Vector2 relativePoint)
        {
            float c = Mathf.Cos(Angle), s = Mathf.Sin(Angle);
            return (Vector2)transform.position + new Vector2(c * relativePoint.x - s * relativePoint.y, s * relativePoint.x + c * relativePoint.y);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        // The body it belongs to: the Rigidbody2D of its object or of the nearest parent; none for
        // a static collider.
        internal Rigidbody2D Body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                {
                    Rigidbody2D body = t.m_GameObject.GetComponent<Rigidbody2D>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        [SerializeField] internal Vector2 m_Offset;

        // The box in the world: the offset taken through the transform, the size scaled by it.
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 center = transform.TransformPoint(m_Offset);
                return new Bounds(center, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
            }
        }
    }

    public struct ContactPoint2D
    {
        internal Vector2 m_Point;
        internal Vector2 m_Normal;

        public Vector2 point
        {
            get { return m_Point; }
        }

        public Vector2 normal
        {
            get { return m_Normal; }
        }
    }

    // What a collision message carries: the other collider and the points of contact. Its object
    // is that of the other collider's body, if it has one, as in the engine.
    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal ContactPoint2D[] m_Contacts;

        public Collider2D collider
        {
            get { return m_Collider; }
        }

        public GameObject gameObject
        {
            get { return transform.gameObject; }
        }

        public Transform transform
        {
            get
            {
                Rigidbody2D body = m_Collider.Body;
                return body != null ? body.transform : m_Collider.transform;
            }
        }

        public ContactPoint2D[] contacts
        {
            get { return m_Contacts; }
        }
    }

    // A query's answer; it converts to true when something was hit.
    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_Point;
        internal Vector2 m_Normal;
        internal float m_Fraction;

        public Collider2D collider
        {
            get { return m_Collider; }
        }

        public Vector2 point
        {
            get { return m_Point; }
        }

        public Vector2 normal
        {
            get { return m_Normal; }
        }

        // How far along the ray the hit lies, as a fraction of the ray's length.
        public float fraction
        {
            get { return m_Fraction; }
        }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.m_Collider != null;
        }
    }

    public static partial class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        private const float kSkin = 0.01f;

        // The enabled box colliders of active objects on the given layers; triggers count, as
        // the engine's queries hit them by default.
        private static List<BoxCollider2D> Boxes(int layerMask)
        {
            List<BoxCollider2D> boxes = new List<BoxCollider2D>();
            foreach (GameObject go in PlayerLoop.SceneObjects())
                if (go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
                    foreach (Component c in go.m_Components)
                        if (c is BoxCollider2D && ((BoxCollider2D)c).m_Enabled && !c.m_Destroyed)
                            boxes.Add((BoxCollider2D)c);
            return boxes;
        }

        // The nearest box that the ray meets within the distance; a ray that starts inside a box
        // hits it where it starts.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 dir = direction.normalized;
            RaycastHit2D nearest = new RaycastHit2D();
            float nearestT = float.PositiveInfinity;
            foreach (BoxCollider2D box in Boxes(layerMask))
            {
                Bounds b = box.bounds;
                float enter = 0f, leave = distance;
                Vector2 normal = -dir;
                if (!Slab(origin.x, dir.x, b.min.x, b.max.x, new Vector2(-1f, 0f), ref enter, ref leave, ref normal)
                    || !Slab(origin.y, dir.y, b.min.y, b.max.y, new Vector2(0f, -1f), ref enter, ref leave, ref normal)
                    || enter >= nearestT)
                    continue;
                nearestT = enter;
                nearest.m_Collider = box;
                nearest.m_Point = origin + dir * enter;
                nearest.m_Normal = normal;
                nearest.m_Fraction = distance > 0f && !float.IsInfinity(distance) ? enter / distance : 0f;
            }
            return nearest;
        }

        // Narrows [enter, leave] to where the ray is between min and max on one axis; the normal
        // is that of the face last entered (lowFace on the low side, its negation on the high).
        // A ray that runs along a face, within the skin that the engine's solver leaves between
        // touching bodies, passes the box: a sheep's probe up its side misses the wall it touches.
        private static bool Slab(float o, float d, float min, float max, Vector2 lowFace, ref float enter, ref float leave, ref Vector2 normal)
        {
            if (d == 0f)
                return o > min + kSkin && o < max - kSkin;
            float t0 = (min - o) / d, t1 = (max - o) / d;
            Vector2 face = lowFace;
            if (t0 > t1)
            {
                float t = t0;
                t0 = t1;
                t1 = t;
                face = -lowFace;
            }
            if (t0 > enter)
            {
                enter = t0;
                normal = face;
            }
            if (t1 < leave)
                leave = t1;
            return enter <= leave;
        }

        // A box overlapping the area between the two corners; of several, the one lowest in z.
        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            Vector2 min = new Vector2(Mathf.Min(pointA.x, pointB.x), Mathf.Min(pointA.y, pointB.y));
            Vector2 max = new Vector2(Mathf.Max(pointA.x, pointB.x), Mathf.Max(pointA.y, pointB.y));
            Collider2D found = null;
            foreach (BoxCollider2D box in Boxes(layerMask))
            {
                Bounds b = box.bounds;
                if (b.min.x >= max.x || b.max.x <= min.x || b.min.y >= max.y || b.max.y <= min.y)
                    continue;
                if (found == null || box.transform.position.z < found.transform.position.z)
                    found = box;
            }
            return found;
        }
    }
}
