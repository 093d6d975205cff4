// shell: replaced by the camera stand-in
namespace UnityEngine
{
	public class Camera : Behaviour {}
}
