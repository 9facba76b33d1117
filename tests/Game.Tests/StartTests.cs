/*
 * Checks the loader on its own and the game's bootstrap. A delayed LoadScene raises the
 * scene-changed event only after its 0.5 s delay and leaves that scene active, and the static
 * GameStart.Start ends on the Title scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : EngineTest
{
	[Fact]
	public void LoadSceneSetsCurrentSceneAndRaisesSceneChangedAfterTheDelay()
	{
		LoaderManager loader = new GameObject("Loader").AddComponent<LoaderManager>();
		Object.DontDestroyOnLoad(loader);
		LoadableScene? changed = null;
		// Keeps the scene only when loader.currentScene already equals it as the event is raised;
		// otherwise the result is null.
		System.Action<LoadableScene> handler = s => changed = loader.currentScene == s ? s : null;
		EventController.Instance.OnSceneChanged += handler;
		loader.LoadScene(LoadableScene.Room_Tower, true, 0.5f);
		Frames(0.3f);
		Assert.Null(changed);
		Frames(0.3f);
		EventController.Instance.OnSceneChanged -= handler;
		Assert.Equal(LoadableScene.Room_Tower, changed);
		Assert.Equal("Room_Tower", SceneManager.GetActiveScene().name);
		Assert.True(loader);
	}

	[Fact]
	public void BootstrapKeepsItsManagersAndLoadsTheTitle()
	{
		typeof(GameStart).GetMethod("Start", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
		Frames(0.1f);
		Assert.Equal(LoadableScene.Title, LoaderManager.Instance.currentScene);
		Assert.Equal("Title", SceneManager.GetActiveScene().name);
	}
}
