// Stand-in for the engine's 2D physics step, which the player loop runs after each FixedUpdate.
// Dynamic bodies fall with gravity times their gravityScale; all bodies move by their velocity.
// Solid boxes then push dynamic bodies out of what they overlap, along the axis of least overlap
// (boxes stay axis-aligned), taking away the velocity into each other (no bounce, friction 0.4);
// two dynamic bodies share the push. Then the contact messages go out: OnCollisionEnter2D on the
// step two solid boxes begin to touch, OnCollisionStay2D on each later step, OnCollisionExit2D on
// the step they part, each with the other collider and the points of contact, whose normals point
// at the receiver; where one of the boxes is a trigger, OnTriggerEnter2D, Stay2D and Exit2D with
// the other collider. A message goes to the collider's object and, when the collider's body is on
// a parent, to the body's object too. As in the engine, boxes on the same body never touch, a pair
// needs a box on a dynamic (not kinematic) body, and its layers must collide (s_IgnoredLayers).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Physics2D
    {
        // The project's layer collision matrix, as the pairs of layers that do not touch: walking
        // sheep pass through each other and into the formations' blocks, while a halted sheep
        // (SheepHalted) is solid to them and holds up the blocks above it.
        private static readonly string[,] s_IgnoredLayers = { { "Sheep", "Sheep" }, { "Sheep", "FormationCollider" } };

        private const float kGravity = -9.81f;
        private const float kFriction = 0.4f;
        private const int kIterations = 4;
        // Boxes this close still touch, so that a box resting on another, pushed out to meet it
        // exactly, keeps its contact despite rounding.
        private const float kTouching = 0.0001f;

        private class Box
        {
            public BoxCollider2D collider;
            public Rigidbody2D body;
            public bool dynamic;
            public Bounds fixedBounds;

            public Bounds Bounds
            {
                get { return dynamic ? collider.bounds : fixedBounds; }
            }
        }

        // A pair of colliders, either way round.
        private struct Pair
        {
            public readonly Collider2D a, b;

            public Pair(Collider2D a, Collider2D b)
            {
                this.a = a;
                this.b = b;
            }

            public override bool Equals(object obj)
            {
                Pair p = (Pair)obj;
                return (ReferenceEquals(a, p.a) && ReferenceEquals(b, p.b)) || (ReferenceEquals(a, p.b) && ReferenceEquals(b, p.a));
            }

            public override int GetHashCode()
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(a) ^ System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(b);
            }
        }

        // The pairs that touched at the end of the last step.
        private static HashSet<Pair> s_Touching = new HashSet<Pair>();

        internal static void Step(float dt)
        {
            List<Box> boxes = new List<Box>();
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            foreach (GameObject go in PlayerLoop.SceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.m_Components)
                {
                    if (c.m_Destroyed)
                        continue;
                    if (c is Rigidbody2D)
                        bodies.Add((Rigidbody2D)c);
                    BoxCollider2D box = c as BoxCollider2D;
                    if (box != null && box.m_Enabled)
                        boxes.Add(new Box { collider = box, body = box.Body });
                }
            }

            foreach (Rigidbody2D body in bodies)
            {
                if (!body.isKinematic)
                    body.velocity.y += kGravity * body.gravityScale * dt;
                body.transform.position += (Vector3)(body.velocity * dt);
            }

            foreach (Box box in boxes)
            {
                box.dynamic = box.body != null && !box.body.isKinematic;
                box.fixedBounds = box.collider.bounds;
            }
            // Overlaps across the top of a box go first, so that a box sliding over the joint of two
            // level boxes stands on the first and never meets the second's side.
            List<Box> solids = boxes.FindAll(box => !box.collider.isTrigger);
            for (int i = 0; i < kIterations; i++)
            {
                ForEachPair(solids, (a, b) => Separate(a, b, true));
                ForEachPair(solids, (a, b) => Separate(a, b, false));
            }

            SendContacts(boxes);
        }

        // Each pair of boxes that may touch: on different bodies, one of them dynamic, on layers
        // that collide.
        private static void ForEachPair(List<Box> boxes, System.Action<Box, Box> action)
        {
            for (int i = 0; i < boxes.Count; i++)
            {
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    Box a = boxes[i], b = boxes[j];
                    if ((a.dynamic || b.dynamic) && !ReferenceEquals(a.body, b.body) && LayersCollide(a.collider.gameObject.layer, b.collider.gameObject.layer))
                        action(a, b);
                }
            }
        }

        private static bool LayersCollide(int layerA, int layerB)
        {
            for (int i = 0; i < s_IgnoredLayers.GetLength(0); i++)
            {
                int first = LayerMask.NameToLayer(s_IgnoredLayers[i, 0]), second = LayerMask.NameToLayer(s_IgnoredLayers[i, 1]);
                if ((layerA == first && layerB == second) || (layerA == second && layerB == first))
                    return false;
            }
            return true;
        }

        private static float Overlap(float minA, float maxA, float minB, float maxB)
        {
            return Mathf.Min(maxA, maxB) - Mathf.Max(minA, minB);
        }

        // The normal from b to a: along y where the boxes overlap less in y than in x.
        private static Vector2 Normal(Bounds a, Bounds b, bool alongY)
        {
            if (alongY)
                return new Vector2(0f, a.center.y >= b.center.y ? 1f : -1f);
            return new Vector2(a.center.x >= b.center.x ? 1f : -1f, 0f);
        }

        private static void Separate(Box a, Box b, bool onlyAlongY)
        {
            Bounds ba = a.Bounds, bb = b.Bounds;
            float overlapX = Overlap(ba.min.x, ba.max.x, bb.min.x, bb.max.x);
            float overlapY = Overlap(ba.min.y, ba.max.y, bb.min.y, bb.max.y);
            bool alongY = overlapY <= overlapX;
            if (overlapX <= 0f || overlapY <= 0f || (onlyAlongY && !alongY))
                return;
            if (!a.dynamic)
            {
                Box t = a;
                a = b;
                b = t;
                Bounds tb = ba;
                ba = bb;
                bb = tb;
            }
            Vector2 n = Normal(ba, bb, alongY);
            float share = b.dynamic ? 0.5f : 1f;
            Vector2 push = n * ((alongY ? overlapY : overlapX) * share);
            a.body.transform.position += (Vector3)push;
            if (b.dynamic)
                b.body.transform.position -= (Vector3)push;

            Vector2 relative = a.body.velocity - (b.body != null ? b.body.velocity : Vector2.zero);
            float towards = Vector2.Dot(relative, n);
            if (towards >= 0f)
                return;
            Vector2 tangent = new Vector2(-n.y, n.x);
            float slide = Vector2.Dot(relative, tangent);
            float friction = Mathf.Min(Mathf.Abs(slide), -towards * kFriction) * (slide < 0f ? -1f : 1f);
            Vector2 change = (n * -towards - tangent * friction) * share;
            a.body.velocity += change;
            if (b.dynamic)
                b.body.velocity -= change;
        }

        private static void SendContacts(List<Box> boxes)
        {
            HashSet<Pair> touching = new HashSet<Pair>();
            List<System.Action> messages = new List<System.Action>();
            ForEachPair(boxes, (a, b) =>
            {
                Bounds ba = a.collider.bounds, bb = b.collider.bounds;
                float overlapX = Overlap(ba.min.x, ba.max.x, bb.min.x, bb.max.x);
                float overlapY = Overlap(ba.min.y, ba.max.y, bb.min.y, bb.max.y);
                if (Mathf.Min(overlapX, overlapY) < -kTouching || Mathf.Max(overlapX, overlapY) <= kTouching)
                    return;
                Pair pair = new Pair(a.collider, b.collider);
                touching.Add(pair);
                string stage = s_Touching.Contains(pair) ? "Stay" : "Enter";
                if (a.collider.isTrigger || b.collider.isTrigger)
                {
                    messages.Add(() => Send(a.collider, "OnTrigger" + stage + "2D", b.collider));
                    messages.Add(() => Send(b.collider, "OnTrigger" + stage + "2D", a.collider));
                    return;
                }
                // The points are the ends of the shared edge, on the face of b that a meets.
                bool alongY = overlapY <= overlapX;
                Vector2 n = Normal(ba, bb, alongY);
                Vector2 first, second;
                if (alongY)
                {
                    float y = n.y > 0f ? bb.max.y : bb.min.y;
                    first = new Vector2(Mathf.Max(ba.min.x, bb.min.x), y);
                    second = new Vector2(Mathf.Min(ba.max.x, bb.max.x), y);
                }
                else
                {
                    float x = n.x > 0f ? bb.max.x : bb.min.x;
                    first = new Vector2(x, Mathf.Max(ba.min.y, bb.min.y));
                    second = new Vector2(x, Mathf.Min(ba.max.y, bb.max.y));
                }
                messages.Add(() => Send(a.collider, "OnCollision" + stage + "2D", Collision(b.collider, first, second, n)));
                messages.Add(() => Send(b.collider, "OnCollision" + stage + "2D", Collision(a.collider, first, second, -n)));
            });

            // Pairs that parted while both colliders are still in play.
            foreach (Pair pair in s_Touching)
            {
                if (touching.Contains(pair) || !InPlay(pair.a) || !InPlay(pair.b))
                    continue;
                string kind = pair.a.isTrigger || pair.b.isTrigger ? "Trigger" : "Collision";
                messages.Add(() => Send(pair.a, "On" + kind + "Exit2D", kind == "Trigger" ? (object)pair.b : new Collision2D { m_Collider = pair.b, m_Contacts = new ContactPoint2D[0] }));
                messages.Add(() => Send(pair.b, "On" + kind + "Exit2D", kind == "Trigger" ? (object)pair.a : new Collision2D { m_Collider = pair.a, m_Contacts = new ContactPoint2D[0] }));
            }
            s_Touching = touching;

            foreach (System.Action message in messages)
                message();
        }

        private static bool InPlay(Collider2D c)
        {
            return !c.m_Destroyed && c.m_Enabled && c.gameObject.activeInHierarchy;
        }

        private static Collision2D Collision(Collider2D other, Vector2 first, Vector2 second, Vector2 normal)
        {
            return new Collision2D
            {
                m_Collider = other,
                m_Contacts = new[] { new ContactPoint2D { m_Point = first, m_Normal = normal }, new ContactPoint2D { m_Point = second, m_Normal = normal } }
            };
        }

        // To the collider's object, and to its body's object when that is another; an object that
        // an earlier message put out of play gets no more.
        private static void Send(Collider2D receiver, string message, object argument)
        {
            GameObject own = receiver.gameObject;
            Rigidbody2D body = receiver.Body;
            if (own.activeInHierarchy)
                own.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != own && body.gameObject.activeInHierarchy)
                body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
        }
    }
}
