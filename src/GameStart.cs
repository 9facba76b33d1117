using UnityEngine;

/// <summary>
/// What the Init scene held: creates the persistent managers and loads the title.
/// </summary>
public static class GameStart
{
	[RuntimeInitializeOnLoadMethod]
	static void Start()
	{
		GameObject managers = new GameObject("Managers");
		Object.DontDestroyOnLoad(managers);
		managers.AddComponent<BraviRix>();
		managers.AddComponent<LoaderManager>().LoadScene(LoadableScene.Title);
	}
}
