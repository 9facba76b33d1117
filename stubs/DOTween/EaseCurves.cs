// Stand-in for DOTween's ease curves: the eases the game names, on a 0..1 time.
using System;

namespace DG.Tweening
{
	internal static class EaseCurves
	{
		internal static float Evaluate(Ease ease, float t, float overshoot)
		{
			float u = t - 1f;
			switch (ease)
			{
				case Ease.InQuad: return t * t;
				case Ease.OutQuad: return -t * (t - 2f);
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				case Ease.InQuint: return t * t * t * t * t;
				case Ease.OutQuint: return u * u * u * u * u + 1f;
				case Ease.InBack: return t * t * ((overshoot + 1f) * t - overshoot);
				case Ease.OutBack: return u * u * ((overshoot + 1f) * u + overshoot) + 1f;
				case Ease.OutElastic: return OutElastic(t, overshoot);
				case Ease.OutBounce: return OutBounce(t);
				// Eases not listed run linear here, unlike DOTween, which gives each its own
				// curve.
				default: return t;
			}
		}

		// Decaying sine around the end: amplitude a (at least 1), period 0.3.
		static float OutElastic(float t, float a)
		{
			if (t <= 0f || t >= 1f)
				return t <= 0f ? 0f : 1f;
			const double p = 0.3;
			double s;
			if (a < 1f)
			{
				a = 1f;
				s = p / 4;
			}
			else
				s = p / (2 * Math.PI) * Math.Asin(1 / a);
			return (float)(a * Math.Pow(2, -10 * t) * Math.Sin((t - s) * (2 * Math.PI) / p) + 1);
		}

		// Four falling arcs, each bounce lower.
		static float OutBounce(float t)
		{
			const float k = 7.5625f, d = 2.75f;
			if (t < 1f / d)
				return k * t * t;
			if (t < 2f / d)
			{
				t -= 1.5f / d;
				return k * t * t + 0.75f;
			}
			if (t < 2.5f / d)
			{
				t -= 2.25f / d;
				return k * t * t + 0.9375f;
			}
			t -= 2.625f / d;
			return k * t * t + 0.984375f;
		}
	}
}
