// shell: replaced by the physics stand-in
namespace UnityEngine
{
	public class Rigidbody : Component {}
	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider2D : Component {}
	public static class Physics { internal static void Step(float dt) {} internal static void Reset() {} }
}
