// Stand-in for DOTween (DG.Tweening), the tween library: real tweens on the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate void TweenCallback<in T>(T value);
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InOutSine, InQuint, OutQuint, InBack, OutBack, OutElastic, OutBounce }
	public enum LoopType { Restart, Yoyo }
	public enum UpdateType { Normal }
	public enum RotateMode { Fast, LocalAxisAdd }

	public static partial class DOTween
	{
		// Tweens and sequences played by the frame loop; tweens nested in a sequence are not here.
		static readonly List<Tween> tweens = new List<Tween>();

		static DOTween()
		{
			EngineHost.OnTweenStep += Step;
			EngineHost.OnReset += tweens.Clear;
		}

		internal static T Add<T>(T t) where T : Tween
		{
			tweens.Add(t);
			return t;
		}

		internal static void Remove(Tween t)
		{
			tweens.Remove(t);
		}

		// Once a frame: each playing tween moves on by its delta time; a tween whose target was destroyed, or
		// whose setter or callback threw, is killed.
		static void Step()
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.active)
					continue;
				if (t.TargetGone)
				{
					t.Die();
					continue;
				}
				if (!t.playing)
					continue;
				try
				{
					t.Advance(t.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					t.Die();
				}
			}
			tweens.RemoveAll(t => !t.active);
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return FloatTo(null, getter, setter, endValue, duration);
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return ColorTo(null, getter, setter, endValue, duration);
		}

		// Tweens only the alpha of the colour; the other channels are read fresh each time.
		public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			return AlphaTo(null, getter, setter, endValue, duration);
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		// Kills the playing tweens and sequences whose target is the given object.
		public static int Kill(object targetOrId, bool complete = false)
		{
			int killed = 0;
			foreach (Tween t in tweens.ToArray())
				if (t.active && t.target != null && ReferenceEquals(t.target, targetOrId))
				{
					t.DoKill(complete);
					killed++;
				}
			return killed;
		}

		// Builders for shortcuts on other stand-ins (sprites, materials, UI): a tween of a value of the target,
		// killed with the target and by DOKill / DOTween.Kill(target).
		internal static Tweener FloatTo(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new ValueTweener<float>(target, getter, setter, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b));
		}

		internal static Tweener Vector3To(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Add(new ValueTweener<Vector3>(target, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f, (a, b) => a + b));
		}

		internal static Tweener ColorTo(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Add(new ValueTweener<Color>(target, getter, setter, endValue, duration,
				(a, b, f) => new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f),
				(a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a)));
		}

		internal static Tweener AlphaTo(object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			return FloatTo(target, () => getter().a, a =>
			{
				Color c = getter();
				c.a = a;
				setter(c);
			}, endValue, duration);
		}
	}

	public static class DOVirtual
	{
		// Calls back with a value going from one number to another.
		public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
		{
			return DOTween.FloatTo(null, () => from, v => onVirtualUpdate(v), to, duration);
		}

		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			Sequence s = DOTween.Sequence();
			s.AppendInterval(delay);
			s.ignoreTimeScale = ignoreTimeScale;
			return s.OnComplete(callback);
		}
	}
}
