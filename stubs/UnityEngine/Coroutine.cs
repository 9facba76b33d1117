// Stand-in for UnityEngine's coroutine and yield types (engine not available here).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float waitLeft;
		internal int waitStartFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>
	/// The host never resumes on this after FixedUpdate, unlike Unity; it falls through like any
	/// unknown yield and resumes in the next frame's coroutine pass.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float until;

		public WaitForSecondsRealtime(float time)
		{
			until = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting
		{
			get { return Time.realtimeSinceStartup < until; }
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly System.Func<bool> predicate;

		public WaitUntil(System.Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly System.Func<bool> predicate;

		public WaitWhile(System.Func<bool> predicate)
		{
			this.predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return predicate(); }
		}
	}

	public partial class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Every operation here starts done with full progress, while Unity's report real loading
		/// progress and settable isDone is not part of its API.
		/// </summary>
		public bool isDone = true;
		public float progress = 1f;
		public bool allowSceneActivation = true;
	}
}
