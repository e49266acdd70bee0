// Stand-in for UnityEngine.SceneManagement.SceneManager and UnityEngine.AsyncOperation (Unity engine), written for this project.
namespace UnityEngine
{
	public sealed class AsyncOperation : YieldInstruction
	{
		internal string scene;

		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) => EngineHost.pendingScene = sceneName;

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation { scene = sceneName };
			EngineHost.loads.Add(op);
			return op;
		}
	}
}
