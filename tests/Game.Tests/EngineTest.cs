using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh player: no objects, the build's scenes, clean prefs.
/// </summary>
public abstract class EngineTest
{
	protected EngineTest()
	{
		SceneManager.SetBuildScenes(Enum.GetNames(typeof(LoadableScene)));
		EngineHost.Reset();
	}

	protected static void Frames(float seconds)
	{
		EngineHost.Run(seconds);
	}
}
