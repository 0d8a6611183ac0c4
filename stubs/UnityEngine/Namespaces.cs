// Stand-in for Unity's UnityEngine.UI and UnityEngine.SceneManagement namespaces: src only names them in
// using directives, so each holds one internal placeholder (a namespace with no type is not visible).
namespace UnityEngine.UI
{
	internal static class Placeholder { }
}

namespace UnityEngine.SceneManagement
{
	internal static class Placeholder { }
}
