// Stand-in for DOTween's Transform shortcuts (DOMove, DOScale, DOLocalRotate, ...) and DOKill.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.Vector3To(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Axis(target, false, 0, endValue, duration, snapping);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Axis(target, false, 1, endValue, duration, snapping);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.Vector3To(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Axis(target, true, 0, endValue, duration, snapping);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Axis(target, true, 1, endValue, duration, snapping);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.Vector3To(target, () => target.localScale, v => target.localScale = v, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(Vector3.one * endValue, duration);
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			return DOTween.FloatTo(target, () => target.localScale.x, x =>
			{
				Vector3 s = target.localScale;
				s.x = x;
				target.localScale = s;
			}, endValue, duration);
		}

		// Fast: to the given angles, each axis the short way round. LocalAxisAdd: turns by the given angles about
		// the object's own axes.
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			if (mode == RotateMode.LocalAxisAdd)
			{
				Quaternion from = Quaternion.identity;
				return DOTween.Vector3To(target, () =>
				{
					from = target.localRotation;
					return Vector3.zero;
				}, v => target.localRotation = from * Quaternion.Euler(v), endValue, duration);
			}
			// Every mode but LocalAxisAdd runs as Fast here; in DOTween, FastBeyond360 and
			// WorldAxisAdd behave differently.
			ValueTweener<Vector3> t = (ValueTweener<Vector3>)DOTween.Vector3To(target, () => target.localEulerAngles,
				v => target.localRotation = Quaternion.Euler(v), endValue, duration);
			t.fixEnd = (a, b) => new Vector3(a.x + Turn(b.x - a.x), a.y + Turn(b.y - a.y), a.z + Turn(b.z - a.z));
			return t;
		}

		public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
		{
			return DOTween.Add(new ValueTweener<Quaternion>(target, () => target.localRotation, q => target.localRotation = q,
				endValue, duration, Slerp, (a, b) => a * b));
		}

		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		// Tweens one coordinate of the (local) position; the others are left as they are each time.
		static Tweener Axis(Transform target, bool local, int axis, float endValue, float duration, bool snapping)
		{
			return DOTween.FloatTo(target, () => (local ? target.localPosition : target.position)[axis], x =>
			{
				Vector3 p = local ? target.localPosition : target.position;
				p[axis] = snapping ? (float)Math.Round(x) : x;
				if (local)
					target.localPosition = p;
				else
					target.position = p;
			}, endValue, duration);
		}

		static Vector3 Snap(Vector3 v, bool snapping)
		{
			return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
		}

		// An angle difference brought into -180..180.
		static float Turn(float degrees)
		{
			degrees %= 360f;
			return degrees > 180f ? degrees - 360f : degrees < -180f ? degrees + 360f : degrees;
		}

		// Spherical interpolation the short way round (t may pass 1 with overshooting eases).
		static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
			if (dot < 0)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				dot = -dot;
			}
			double wa = 1 - t, wb = t;
			if (dot < 0.9995)
			{
				double theta = Math.Acos(dot), sin = Math.Sin(theta);
				wa = Math.Sin((1 - t) * theta) / sin;
				wb = Math.Sin(t * theta) / sin;
			}
			Quaternion q = new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y), (float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
			float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}
	}
}
