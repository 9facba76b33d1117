using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the engine scene named like each LoadableScene and tells the game once it is current.
/// Persistent: created by the bootstrap and kept across scenes.
/// </summary>
public class LoaderManager : MonoBehaviour
{
	public static LoaderManager Instance { get; private set; }

	public LoadableScene currentScene = LoadableScene.Init;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void LoadScene(LoadableScene scene, bool flag = false, float delay = 0)
	{
		StartCoroutine(LoadSceneAfter(scene, delay));
	}

	IEnumerator LoadSceneAfter(LoadableScene scene, float delay)
	{
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
		SceneManager.LoadScene(scene.ToString());
		currentScene = scene;
		EventController.Instance.SceneChanged(scene);
	}

	public static LoadableScene LoadableSceneFromString(string sceneName)
	{
		return (LoadableScene)Enum.Parse(typeof(LoadableScene), sceneName);
	}

	public static BraviRixVO VOSetForScene(LoadableScene scene)
	{
		BraviRixVO set;
		return Enum.TryParse(scene.ToString(), out set) ? set : BraviRixVO.All;
	}
}
