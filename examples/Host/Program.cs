// Plays the engine's part: tells the stand-in the scene list, calls the game's [RuntimeInitializeOnLoadMethod]
// methods around loading the first scene, as Unity does, then runs frames for the seconds given (default 5).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	static int Main(string[] args)
	{
		float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 5f;
		Assembly game = Assembly.Load("Game");
		SceneManager.SetBuildScenes(Enum.GetNames(game.GetType("LoadableScene")));
		CallInitializers(game, RuntimeInitializeLoadType.BeforeSceneLoad);
		SceneManager.LoadScene(0);
		CallInitializers(game, RuntimeInitializeLoadType.AfterSceneLoad);
		EngineHost.Run(seconds);
		return 0;
	}

	static void CallInitializers(Assembly game, RuntimeInitializeLoadType when)
	{
		foreach (MethodInfo m in game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
			if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() is RuntimeInitializeOnLoadMethodAttribute a && a.loadType == when)
				m.Invoke(null, null);
	}
}
