using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rigs built in code as the game's prefabs would hold them (no art or prefab ships), for any test.
/// Every animation sequence here lasts one second (10 frames at 10 fps), raises the trigger "step"
/// on frame 5, and each of its layers tweens x linearly from 0 at frame 0 to 80 at frame 8, then holds.
/// </summary>
public static partial class TestRigs
{
	public static readonly string[] DaldedorLayers = { "Body", "Shadow", "Eye Near", "Blink Near", "Tail Mirrored", "Tail Unmirrored" };
	public static readonly string[] DaldedorSequences = { "Default", "Idle", "EndIdle", "Celebration", "EndTap", "Turn", "Sing",
		"FeedingChewing", "FeedingDisgust", "FeedingCelebration", "GroomingIn", "GroomingIdleSad", "GroomingIdleSad-GroomingIdleFixing",
		"GroomingIdleFixing", "GroomingIdleFixing-GroomingIdleSad", "GroomingIdleFixing-GroomingIdle", "GroomingIdle",
		"GroomingIdle-GroomingIdleFixing", "GroomingCelebration", "GroomingOut" };
	public static readonly string[] HostSequences = { "Default", "Pose1", "Pose2", "Pose1IntoPose2", "Celebration", "EndTap" };

	/// <summary>Animation JSON as the exporter writes it, with one symbol "part" of 4 frames.</summary>
	public static string Json(string[] layers, string[] sequences)
	{
		const string key = "{'frameIndex':@F,'id':1,'loop':'loop','firstFrame':0,'alpha':1,'visible':true,'x':@X,'y':0,'scaleX':1,'scaleY':1,'skewX':0,'skewY':0@T}";
		const string linear = ",'tween':[{'x':0,'y':0},{'x':0.33,'y':0.33333334},{'x':0.67,'y':0.6666667},{'x':1,'y':1}]";
		string frames = "[" + key.Replace("@F", "0").Replace("@X", "0").Replace("@T", linear) + "," + key.Replace("@F", "8").Replace("@X", "80").Replace("@T", "") + "]";
		List<string> layerJson = new List<string>();
		foreach (string layer in layers)
			layerJson.Add("{'name':'" + layer + "','frames':" + frames + "}");
		List<string> sequenceJson = new List<string>();
		foreach (string sequence in sequences)
			sequenceJson.Add("{'name':'" + sequence + "','fps':10,'frames':10,'triggers':[{'name':'step','frame':5}],'layers':[" + string.Join(",", layerJson) + "]}");
		string json = "{'library':[{'id':1,'name':'part','frames':4,'offsetX':0,'offsetY':0}],'sequences':[" + string.Join(",", sequenceJson) + "]}";
		return json.Replace('\'', '"');
	}

	/// <summary>A FateAnimator object rebuilt from that JSON, as the editor leaves it in a prefab.</summary>
	public static FateAnimator Animator(string name, string[] layers, string[] sequences)
	{
		FateAnimator animator = new GameObject(name).AddComponent<FateAnimator>();
		animator.jsonText = new TextAsset(Json(layers, sequences));
		animator.spriteCollectionData = Collection();
		animator.Rebuild();
		return animator;
	}

	/// <summary>A sprite collection holding the symbol's frame sprites, "part-0001" to "part-0004".</summary>
	public static tk2dSpriteCollectionData Collection()
	{
		tk2dSpriteCollectionData collection = new GameObject("Collection").AddComponent<tk2dSpriteCollectionData>();
		collection.spriteDefinitions = new tk2dSpriteDefinition[4];
		for (int i = 0; i < 4; i++)
			collection.spriteDefinitions[i] = tk2dSpriteDefinition.HostQuad("part-000" + (i + 1), Vector2.one);
		return collection;
	}

	internal static void AddShadow(Transform rig)
	{
		tk2dSprite shadow = new GameObject("Shadow").AddComponent<tk2dSprite>();
		shadow.transform.SetParent(rig, false);
	}

	/// <summary>A narrator in the scene: HostRig over its "Host" animator and its "Shadow".</summary>
	public static HostRig Host(params string[] sequences)
	{
		GameObject host = new GameObject("Host");
		Animator("Host", new[] { "Body" }, sequences.Length > 0 ? sequences : HostSequences).transform.SetParent(host.transform, false);
		AddShadow(host.transform);
		return host.AddComponent<HostRig>();
	}
}
