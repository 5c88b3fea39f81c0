// Stand-in for Unity's engine: holders so that `using UnityEngine.SceneManagement;` and `using UnityEngine.Tilemaps;` resolve.
namespace UnityEngine.SceneManagement
{
	internal static class NamespaceHolder
	{
	}
}

namespace UnityEngine.Tilemaps
{
	internal static class NamespaceHolder
	{
	}
}
