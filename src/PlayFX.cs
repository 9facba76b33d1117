using UnityEngine;

/// <summary>
/// Holds the particle effect that plays around an item (BerryDrop turns its emission off while the
/// berry falls and back on when it has regrown).
/// </summary>
public class PlayFX : MonoBehaviour
{
	public ParticleSystem particle;
}
