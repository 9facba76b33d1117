// Stand-in for DOTween (DG.Tweening), the tween library: real tweens on the frame loop.
namespace DG.Tweening
{
	public static partial class DOTween
	{
	}
}
