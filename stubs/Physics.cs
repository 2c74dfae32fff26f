// Stand-in for the Unity engine (UnityEngine Rigidbody2D, Collider2D, Animator): not the real engine; only what the game's scripts call. Nothing is simulated and no collision or trigger is ever detected.
namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        /// <summary>The object's world position.</summary>
        public Vector2 position => transform.position;
        public float gravityScale { get; set; } = 1;
        public bool freezeRotation { get; set; }

        /// <summary>Moves the object at once.</summary>
        public void MovePosition(Vector2 position) => transform.position = new Vector3(position.x, position.y, transform.position.z);

        public void AddRelativeForce(Vector2 relativeForce) { }
        public void AddTorque(float torque) { }
    }

    public class Collider2D : Behaviour { }

    public class PolygonCollider2D : Collider2D { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1;
    }
}
