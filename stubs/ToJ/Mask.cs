// Stand-in for ToJ's Mask component (the sprite-masking library, not available here): a component that masks nothing.
using UnityEngine;

namespace ToJ
{
	public partial class Mask : MonoBehaviour
	{
	}
}
