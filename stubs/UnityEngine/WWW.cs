// shell: replaced by the WWW stand-in
namespace UnityEngine
{
	public class WWW { public bool isDone = true; }
}
