// shell: replaced by the legacy Animation stand-in
namespace UnityEngine
{
	public class Animation : Behaviour {}
	public class AnimationClip : Object {}
}
