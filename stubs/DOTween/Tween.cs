// Stand-in for DOTween's Tween, Tweener and Sequence: time, loops, delay, ease and callbacks of one tween.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		internal float duration;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease;
		internal float overshoot = 1.70158f;
		internal bool isRelative;
		internal bool ignoreTimeScale;
		internal object target;
		internal TweenCallback onComplete;
		internal TweenCallback onUpdate;
		// active until killed (autokill on completion); playing from creation (autoplay).
		internal bool active = true;
		internal bool playing = true;
		internal bool started;
		internal bool complete;
		internal Sequence parent;
		float delayElapsed;
		internal float elapsed;
		int loopIndex;

		internal float FullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1); }
		}

		internal bool TargetGone
		{
			get { return target is UnityEngine.Object o && !o; }
		}

		// Reads the start values, the first time the tween is reached.
		internal virtual void Startup()
		{
		}

		// Shows the tween at a time within one loop.
		internal abstract void Apply(float local, bool rewinding);

		internal void Advance(float dt)
		{
			if (delayElapsed < delay)
			{
				delayElapsed += dt;
				if (delayElapsed < delay)
					return;
				dt = delayElapsed - delay;
			}
			if (Goto(elapsed + dt))
			{
				complete = true;
				Die();
				onComplete?.Invoke();
			}
		}

		// Moves to a time counted after the delay, through the loops; true once the last loop ended.
		internal bool Goto(float time)
		{
			if (!started)
			{
				started = true;
				Startup();
			}
			bool done = duration <= 0f || time >= FullDuration - 1e-5f;
			int loop = done ? (loops < 0 ? loopIndex : Math.Max(loops, 1) - 1) : (int)(time / duration);
			float local = done ? duration : time - loop * duration;
			for (int i = Math.Max(loopIndex, loop - 4); i < loop; i++)
			{
				Apply(loopType == LoopType.Yoyo && i % 2 == 1 ? 0f : duration, false);
				if (loopType == LoopType.Restart)
					Apply(0f, true);
			}
			if (loopType == LoopType.Yoyo && loop % 2 == 1)
				local = duration - local;
			Apply(local, false);
			loopIndex = loop;
			elapsed = time;
			onUpdate?.Invoke();
			return done;
		}

		internal void DoKill(bool completeFirst)
		{
			if (!active || parent != null)
				return;
			try
			{
				if (completeFirst && loops >= 0)
				{
					delayElapsed = delay;
					Goto(FullDuration);
					complete = true;
					Die();
					onComplete?.Invoke();
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			Die();
		}

		internal virtual void Die()
		{
			active = false;
			playing = false;
		}

		internal float Eased(float local)
		{
			return duration > 0f ? EaseCurves.Evaluate(ease, local / duration, overshoot) : 1f;
		}
	}

	public abstract class Tweener : Tween
	{
		internal Tweener()
		{
			ease = Ease.OutQuad;
		}

		internal abstract void MakeFrom();
	}

	// A tween of one value through a getter and a setter.
	internal sealed class ValueTweener<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, T, float, T> lerp;
		readonly Func<T, T, T> add;
		// Adjusts the end value once the start is known (shortest way round for rotations).
		internal Func<T, T, T> fixEnd;
		T start;
		T end;
		bool valuesSet;

		internal ValueTweener(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
		{
			this.target = target;
			this.getter = getter;
			this.setter = setter;
			end = endValue;
			this.duration = duration;
			this.lerp = lerp;
			this.add = add;
		}

		internal override void Startup()
		{
			if (valuesSet)
				return;
			start = getter();
			if (isRelative)
				end = add(start, end);
			if (fixEnd != null)
				end = fixEnd(start, end);
			valuesSet = true;
		}

		internal override void Apply(float local, bool rewinding)
		{
			setter(lerp(start, end, Eased(local)));
		}

		// The given value becomes the start, the present one the end; the target jumps to the start now.
		internal override void MakeFrom()
		{
			T present = getter();
			start = isRelative ? add(present, end) : end;
			end = present;
			valuesSet = true;
			setter(start);
		}
	}

	public sealed class Sequence : Tween
	{
		sealed class Item
		{
			public float at;
			public Tween tween;
			public TweenCallback callback;
		}

		List<Item> items = new List<Item>();
		// The position last shown; below zero before the start of a loop, so callbacks at 0 fire.
		float position = -1f;

		internal Sequence()
		{
			ease = Ease.Linear;
		}

		public Sequence Append(Tween t)
		{
			return Insert(duration, t);
		}

		// A nested tween is played by the sequence only; its delay moves its place.
		public Sequence Insert(float atPosition, Tween t)
		{
			DOTween.Remove(t);
			t.parent = this;
			Item item = new Item { at = atPosition + t.delay, tween = t };
			t.delay = 0f;
			items.Add(item);
			duration = Math.Max(duration, item.at + t.FullDuration);
			return this;
		}

		public Sequence AppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		public Sequence AppendCallback(TweenCallback callback)
		{
			return InsertCallback(duration, callback);
		}

		public Sequence InsertCallback(float atPosition, TweenCallback callback)
		{
			items.Add(new Item { at = atPosition, callback = callback });
			duration = Math.Max(duration, atPosition);
			return this;
		}

		internal override void Startup()
		{
			items = items.OrderBy(i => i.at).ToList();
		}

		internal override void Apply(float local, bool rewinding)
		{
			float p = duration > 0f ? duration * Eased(local) : 0f;
			bool forward = p >= position;
			for (int n = 0; n < items.Count; n++)
			{
				Item item = items[forward ? n : items.Count - 1 - n];
				if (item.callback != null)
				{
					if (forward && item.at > position && item.at <= p)
						item.callback();
					continue;
				}
				Tween t = item.tween;
				if (!t.active || (!t.started && p < item.at))
					continue;
				float time = Math.Min(Math.Max(p - item.at, 0f), t.FullDuration);
				if (t.started && time == t.elapsed)
					continue;
				if (t.TargetGone)
				{
					t.Die();
					continue;
				}
				try
				{
					bool done = t.Goto(time);
					if (done && !t.complete)
					{
						t.complete = true;
						t.onComplete?.Invoke();
					}
					else if (!done)
						t.complete = false;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					t.Die();
				}
			}
			position = rewinding ? -1f : p;
		}

		internal override void Die()
		{
			base.Die();
			foreach (Item item in items)
				if (item.tween != null)
					item.tween.Die();
		}
	}

	// Ends a coroutine's wait when the tween completes or is killed.
	internal sealed class TweenWait : CustomYieldInstruction
	{
		readonly Tween tween;

		internal TweenWait(Tween tween)
		{
			this.tween = tween;
		}

		public override bool keepWaiting
		{
			get { return tween.active && !tween.complete; }
		}
	}
}
