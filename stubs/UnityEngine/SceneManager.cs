// Stand-in for UnityEngine.SceneManagement (engine not available here): empty scenes by name, in the order the host gave.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	internal sealed class SceneData
	{
		public string name;
		public int buildIndex;
		public bool isLoaded = true;
		public readonly List<GameObject> roots = new List<GameObject>();
	}

	public struct Scene
	{
		internal readonly SceneData data;

		internal Scene(SceneData data)
		{
			this.data = data;
		}

		public string name
		{
			get { return data == null ? null : data.name; }
		}

		public int buildIndex
		{
			get { return data == null ? -1 : data.buildIndex; }
		}

		public bool isLoaded
		{
			get { return data != null && data.isLoaded; }
		}

		public bool IsValid()
		{
			return data != null;
		}

		public GameObject[] GetRootGameObjects()
		{
			return data == null ? new GameObject[0] : data.roots.ToArray();
		}
	}

	public static class SceneManager
	{
		internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
		internal static SceneData activeScene;
		internal static SceneData dontDestroyScene;
		static readonly List<string> buildScenes = new List<string>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;

		static SceneManager()
		{
			ResetScenes();
		}

		internal static void ResetScenes()
		{
			loadedScenes.Clear();
			dontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
			activeScene = new SceneData { name = buildScenes.Count > 0 ? buildScenes[0] : "Untitled", buildIndex = buildScenes.Count > 0 ? 0 : -1 };
			loadedScenes.Add(activeScene);
			loadedScenes.Add(dontDestroyScene);
		}

		// Host side: the scenes of the build, in build-index order.
		public static void SetBuildScenes(params string[] names)
		{
			buildScenes.Clear();
			buildScenes.AddRange(names);
			if (activeScene.roots.Count == 0 && names.Length > 0)
			{
				activeScene.name = names[0];
				activeScene.buildIndex = 0;
			}
		}

		public static int sceneCountInBuildSettings
		{
			get { return buildScenes.Count; }
		}

		public static int sceneCount
		{
			get { return loadedScenes.Count - 1; }
		}

		public static Scene GetActiveScene()
		{
			return new Scene(activeScene);
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene(loadedScenes.Find(s => s.name == name && s != dontDestroyScene));
		}

		public static Scene GetSceneAt(int index)
		{
			return new Scene(loadedScenes.FindAll(s => s != dontDestroyScene)[index]);
		}

		public static bool SetActiveScene(Scene scene)
		{
			if (scene.data == null || !scene.data.isLoaded)
				return false;
			activeScene = scene.data;
			return true;
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			// A build index out of range throws here from the list; Unity logs an error instead.
			LoadScene(buildScenes[sceneBuildIndex], mode);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			int index = buildScenes.IndexOf(sceneName);
			if (index < 0)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			// Old scenes go and the new one comes within this call; Unity finishes a LoadScene on
			// the next frame.
			if (mode == LoadSceneMode.Single)
				foreach (SceneData old in loadedScenes.ToArray())
					if (old != dontDestroyScene)
						Unload(old);
			SceneData scene = new SceneData { name = sceneName, buildIndex = index };
			loadedScenes.Insert(loadedScenes.Count - 1, scene);
			if (mode == LoadSceneMode.Single)
			{
				activeScene = scene;
				Time.LevelLoaded();
			}
			Debug.Log("Scene loaded: " + sceneName + " (" + mode + ")");
			sceneLoaded?.Invoke(new Scene(scene), mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			// The scene is fully loaded before this returns; Unity loads it in the background.
			LoadScene(sceneName, mode);
			return new AsyncOperation();
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			return UnloadSceneAsync(GetSceneByName(sceneName));
		}

		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
		{
			return UnloadSceneAsync(new Scene(loadedScenes.Find(s => s.buildIndex == sceneBuildIndex && s != dontDestroyScene)));
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (scene.data == null || !scene.data.isLoaded)
				return null;
			// Even the last loaded scene is unloaded here, which leaves the DontDestroyOnLoad
			// scene active; Unity refuses to unload the last scene.
			Unload(scene.data);
			if (activeScene == scene.data)
				activeScene = loadedScenes.Find(s => s != dontDestroyScene) ?? dontDestroyScene;
			return new AsyncOperation();
		}

		static void Unload(SceneData scene)
		{
			foreach (GameObject root in scene.roots.ToArray())
				root.DestroyNow();
			scene.isLoaded = false;
			loadedScenes.Remove(scene);
			sceneUnloaded?.Invoke(new Scene(scene));
		}
	}
}
