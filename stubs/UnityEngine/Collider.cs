// Stand-in for the engine's 3D colliders, which here only mark what a pointer may hit.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
    }
}
