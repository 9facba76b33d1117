// Stand-in for DOTween's 2D Toolkit shortcuts (the library is not available here): tweens of a sprite's colour, alpha and scale.
using UnityEngine;

namespace DG.Tweening
{
	public static class tk2dShortcutExtensions
	{
		public static Tweener DOFade(this tk2dBaseSprite sprite, float endValue, float duration)
		{
			return DOTween.AlphaTo(sprite, () => sprite.color, c => sprite.color = c, endValue, duration);
		}

		public static Tweener DOColor(this tk2dBaseSprite sprite, Color endValue, float duration)
		{
			return DOTween.ColorTo(sprite, () => sprite.color, c => sprite.color = c, endValue, duration);
		}

		public static Tweener DOScale(this tk2dBaseSprite sprite, Vector3 endValue, float duration)
		{
			return DOTween.Vector3To(sprite, () => sprite.scale, v => sprite.scale = v, endValue, duration);
		}
	}
}
