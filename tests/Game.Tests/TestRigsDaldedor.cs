using System;
using UnityEngine;

/// <summary>
/// The creature rigs DaldedorLoader loads.
/// </summary>
public static partial class TestRigs
{
	/// <summary>A creature rig as DaldedorRig finds it: "Daldedor" with the animator and "Shadow".</summary>
	public static GameObject Daldedor(DaldedorID id, params string[] sequences)
	{
		GameObject rig = new GameObject(id.ToString());
		Animator("Daldedor", DaldedorLayers, sequences.Length > 0 ? sequences : DaldedorSequences).transform.SetParent(rig.transform, false);
		AddShadow(rig.transform);
		rig.AddComponent<DaldedorRig>();
		return rig;
	}

	/// <summary>Registers a creature rig prefab where DaldedorLoader loads it from.</summary>
	public static void RegisterDaldedor(DaldedorID id, params string[] sequences)
	{
		EngineHost.RegisterPrefab("Shared/Prefabs/Daldedor/" + id, Daldedor(id, sequences));
	}

	public static void RegisterAll()
	{
		foreach (DaldedorID id in Enum.GetValues(typeof(DaldedorID)))
			RegisterDaldedor(id);
	}
}
