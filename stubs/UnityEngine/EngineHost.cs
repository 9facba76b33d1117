// Host-side entry of the engine stand-in (no Unity here): the host or a test runs frames, presses input
// and registers prefabs through it; it sends the messages in the script execution order, runs coroutines, Invoke and
// deferred destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		// Steps that other parts of the stand-in hook into the frame (physics triggers, tweens).
		internal static event Action OnFixedStep;
		internal static event Action OnTweenStep;
		internal static event Action OnEndOfFrame;
		internal static event Action OnReset;

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float left;
		}

		// Runs one frame of dt seconds: FixedUpdate and triggers, Start, Update, coroutines, tweens, LateUpdate, OnGUI, end of frame.
		public static void Step(float dt)
		{
			Time.Advance(dt);
			if (Time.timeScale > 0f)
			{
				// FixedUpdate runs exactly once per frame whatever dt is, where Unity runs as many
				// fixed steps as fixedDeltaTime fits into the elapsed time, possibly none or
				// several.
				ForEachLive("FixedUpdate");
				OnFixedStep?.Invoke();
			}
			foreach (Component c in LiveBehaviours())
				if (!c.started && c.enabledLive)
				{
					c.started = true;
					if (Send(c, "Start") is IEnumerator routine)
						StartCoroutine((MonoBehaviour)c, routine);
				}
			ForEachLive("Update");
			RunInvokes();
			RunCoroutines(false);
			OnTweenStep?.Invoke();
			ForEachLive("LateUpdate");
			// OnGUI gets one call per frame with no GUI event, where Unity calls it several times
			// per frame, once per layout, repaint and input event.
			ForEachLive("OnGUI");
			GUILayout.pressed = null;
			RunCoroutines(true);
			OnEndOfFrame?.Invoke();
			Input.EndFrame();
			RunDestroys();
		}

		// Runs frames of step seconds until the given time has passed.
		public static void Run(float seconds, float step = 1f / 30f)
		{
			for (float t = 0f; t < seconds - 1e-5f; t += step)
				Step(step);
		}

		public static void RegisterPrefab(string path, GameObject prefab)
		{
			if (prefab.sceneData != null)
				prefab.MoveToScene(null);
			prefabs[path] = prefab;
		}

		// Destroys every object and clears engine state, as a fresh start of the player.
		public static void Reset()
		{
			foreach (SceneData s in SceneManager.loadedScenes.ToArray())
				foreach (GameObject root in s.roots.ToArray())
					root.DestroyNow();
			foreach (Object o in prefabs.Values)
				o.DestroyNow();
			prefabs.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroys.Clear();
			OnReset?.Invoke();
			Time.ResetClock();
			Input.ResetState();
			PlayerPrefs.DeleteAll();
			SceneManager.ResetScenes();
		}

		// In the project's script execution order (lowest first), as Unity sends every message.
		static List<Component> LiveBehaviours()
		{
			List<Component> live = new List<Component>();
			foreach (GameObject go in GameObject.AllLive())
				foreach (Component c in go.components)
					if (c is MonoBehaviour && c.enabledLive)
						live.Add(c);
			return live.OrderBy(GameObject.Order).ToList();
		}

		static void ForEachLive(string message)
		{
			foreach (Component c in LiveBehaviours())
				if (c.enabledLive && !c.destroyed && (c.started || message == "OnGUI"))
					Send(c, message);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (methodCache.TryGetValue(key, out MethodInfo cached))
				return cached;
			MethodInfo found = null;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract)
					{
						found = m;
						break;
					}
			methodCache[key] = found;
			return found;
		}

		// Sends a message found by name, private ones too, as Unity does; an exception is logged.
		internal static object Send(Component c, string message, object arg = null)
		{
			if (!(c is MonoBehaviour))
				return null;
			MethodInfo m = FindMethod(c.GetType(), message);
			if (m == null)
				return null;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1 && (arg == null || !ps[0].ParameterType.IsInstanceOfType(arg)))
				return null;
			try
			{
				return m.Invoke(c, ps.Length == 1 ? new[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			List<KeyValuePair<Object, float>> due = pendingDestroys.FindAll(p => p.Value <= Time.time);
			pendingDestroys.RemoveAll(p => p.Value <= Time.time);
			foreach (KeyValuePair<Object, float> p in due)
				if (p.Key)
					p.Key.DestroyNow();
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, left = time });
		}

		internal static void CancelInvokesOf(Component owner, string method = null)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry entry in invokes.ToArray())
			{
				entry.left -= Time.deltaTime;
				if (entry.left > 0f || !invokes.Contains(entry))
					continue;
				invokes.Remove(entry);
				if (entry.owner)
				{
					MethodInfo m = FindMethod(entry.owner.GetType(), entry.method);
					if (m == null)
						Debug.LogError("Trying to Invoke method: " + entry.owner.GetType().Name + "." + entry.method + " couldn't be called.");
					else
						Send(entry.owner, entry.method);
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutine(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == (object)owner && match(c))
					Finish(c);
		}

		internal static void StopCoroutinesOf(MonoBehaviour owner)
		{
			StopCoroutine(owner, c => true);
		}

		internal static void StopCoroutinesOf(GameObject go)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner.gameObjectValue == go)
					Finish(c);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		// Whether what the coroutine waits on lets it go on now.
		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.waitingOn;
			if (w is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (w is WaitForSeconds)
			{
				c.waitLeft -= Time.deltaTime;
				return c.waitLeft <= 0f;
			}
			if (w is CustomYieldInstruction custom)
				return !custom.keepWaiting;
			if (w is Coroutine other)
				return other.done;
			if (w is AsyncOperation op)
				return op.isDone;
			// A yielded null, WaitForFixedUpdate or any other value lands here: yielded on frame
			// N, it is skipped that frame, refused in the end-of-frame pass, and resumes in frame
			// N+1's normal pass.
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || !coroutines.Contains(c))
					continue;
				if (!c.owner || !c.owner.gameObject.activeInHierarchy)
				{
					Finish(c);
					continue;
				}
				if (c.waitStartFrame == Time.frameCount && !endOfFrame && !(c.waitingOn is WaitForEndOfFrame))
					continue;
				if (Ready(c, endOfFrame))
					Advance(c);
			}
		}

		// Runs the coroutine to its next yield.
		static void Advance(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (c.done)
					return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0)
					{
						Finish(c);
						return;
					}
					continue;
				}
				object yielded = top.Current;
				if (yielded is IEnumerator nested && !(yielded is CustomYieldInstruction))
				{
					c.stack.Push(nested);
					continue;
				}
				c.waitingOn = yielded;
				c.waitStartFrame = Time.frameCount;
				if (yielded is WaitForSeconds wait)
					c.waitLeft = wait.seconds;
				return;
			}
		}
	}
}
