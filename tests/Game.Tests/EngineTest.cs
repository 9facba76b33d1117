using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh player: no objects, the build's scenes, clean prefs, unlocks and events.
/// </summary>
public abstract class EngineTest
{
	static EngineTest()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid());
	}

	protected EngineTest()
	{
		SceneManager.SetBuildScenes(Enum.GetNames(typeof(LoadableScene)));
		EngineHost.Reset();
		Application.platform = RuntimePlatform.LinuxPlayer;
		DropUnlocksCache();
		typeof(EventController).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	protected static void DropUnlocksCache()
	{
		typeof(DaldedorUnlocks).GetField("setupComplete", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		typeof(DaldedorUnlocks).GetField("unlockedDaldedor", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}

	protected static void Frames(float seconds)
	{
		EngineHost.Run(seconds);
	}

	/// <summary>What the engine and the game write to the console while the action runs.</summary>
	protected static string Logged(Action run)
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			run();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}
}
