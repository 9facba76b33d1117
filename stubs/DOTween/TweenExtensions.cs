// Stand-in for DOTween's chained settings and controls of a tween (SetEase, SetLoops, OnComplete, Kill, ...).
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			return t.SetEase(ease, 1.70158f);
		}

		// The overshoot of Back eases, the amplitude of Elastic ones.
		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
		{
			t.ease = ease;
			t.overshoot = overshoot;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			t.delay = delay;
			return t;
		}

		// loops -1: endless.
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		// The end value is added to the start value.
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			t.isRelative = isRelative;
			return t;
		}

		public static T SetUpdate<T>(this T t, UpdateType updateType, bool ignoreTimeScale) where T : Tween
		{
			t.ignoreTimeScale = ignoreTimeScale;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onUpdate = action;
			return t;
		}

		// Plays from the given value to the present one; the target jumps to the given value now.
		public static T From<T>(this T t) where T : Tweener
		{
			t.MakeFrom();
			return t;
		}
	}

	public static class TweenExtensions
	{
		public static T Play<T>(this T t) where T : Tween
		{
			t.playing = true;
			return t;
		}

		// Kill(true) jumps to the end and runs OnComplete first. A null tween or one inside a sequence is left alone.
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t != null)
				t.DoKill(complete);
		}

		public static bool IsPlaying(this Tween t)
		{
			return t.active && t.playing && !t.complete;
		}

		public static float Duration(this Tween t, bool includeLoops = true)
		{
			return includeLoops ? t.FullDuration : t.duration;
		}

		public static CustomYieldInstruction WaitForCompletion(this Tween t)
		{
			return new TweenWait(t);
		}
	}
}
