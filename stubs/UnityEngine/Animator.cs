// Stand-in for UnityEngine.Animator (engine not available here): it keeps the state last played and animates nothing.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		// There is no animator controller here, so no state carries a tag.
		public bool IsTag(string tag)
		{
			return false;
		}
	}

	public partial class Animator : Behaviour
	{
		internal string stateName;

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			this.stateName = stateName;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}
	}
}
