// Stand-in for UnityEngine.Animation: only looked up (Model keeps a reference); nothing plays.
namespace UnityEngine
{
	public sealed class Animation : Behaviour { }
}
