using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the flashlight, stars and tunes scenes hold in common, built in code: the camera, the audio manager and
/// objects or prefabs of a few components.
/// </summary>
public static class GameScenes
{
	/// <summary>The main camera, seeing 2048 x 1536 world units on the 1024 x 768 screen, and the audio manager; returns the VO lines heard.</summary>
	public static List<string> CameraAndAudio()
	{
		Camera cam = new GameObject("Cam").AddComponent<Camera>();
		cam.tag = "MainCamera";
		cam.orthographicSize = 768;
		List<string> heard = new List<string>();
		GameObject managers = new GameObject("Managers");
		UnityEngine.Object.DontDestroyOnLoad(managers);
		managers.AddComponent<BraviRix>().OnVOComplete += heard.Add;
		return heard;
	}

	/// <summary>An object under the parent with the components, in order (Awake runs now only where the parent is live).</summary>
	public static GameObject Obj(string name, GameObject parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		foreach (Type t in components)
			go.AddComponent(t);
		return go;
	}

	/// <summary>An asset to build a prefab in: nothing in it wakes until it is instantiated.</summary>
	public static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		EngineHost.RegisterPrefab("Tests/" + name, go);
		foreach (Type t in components)
			go.AddComponent(t);
		return go;
	}

	/// <summary>The egg after a round is complete: its crack pauses the content, then resumes it.</summary>
	public static void Crack()
	{
		EventController.Instance.PauseContent();
		EventController.Instance.ResumeContent();
	}

	public static Vector2 ToScreen(Vector3 world)
	{
		return Camera.main.WorldToScreenPoint(world);
	}

	/// <summary>A tap on the item: down, a frame, up.</summary>
	public static void Tap(Component target)
	{
		tk2dUIItem item = target.GetComponent<tk2dUIItem>();
		Vector2 at = ToScreen(target.transform.position);
		item.HostPress(at);
		EngineHost.Step(1 / 30f);
		item.HostRelease(at);
		EngineHost.Step(1 / 30f);
	}
}
