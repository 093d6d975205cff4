// shell: replaced by the Animator stand-in
namespace UnityEngine
{
	public class Animator : Behaviour {}
}
