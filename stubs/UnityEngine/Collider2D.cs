// Stand-in for Unity's 2D colliders: shapes tested against points for real (there is no physics step).
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        public abstract bool OverlapPoint(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        // the box is offset/size in the object's local space, so it moves, turns and scales with the transform
        public override bool OverlapPoint(Vector2 point)
        {
            if (!enabled || !gameObject.activeInHierarchy)
                return false;
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return System.Math.Abs(local.x - offset.x) <= size.x * 0.5f
                && System.Math.Abs(local.y - offset.y) <= size.y * 0.5f;
        }
    }
}
