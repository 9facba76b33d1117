// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (engine not available here).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject gameObjectValue;
		internal bool awoken;
		internal bool enabledLive;
		internal bool started;

		public GameObject gameObject
		{
			get { return gameObjectValue; }
		}

		public Transform transform
		{
			get { return gameObjectValue.transform; }
		}

		public override string name
		{
			get { return gameObjectValue != null ? gameObjectValue.name : base.name; }
			set { gameObjectValue.name = value; }
		}

		/// <summary>
		/// Any string is accepted as a tag here, while Unity's setter throws for a tag not defined
		/// in the project.
		/// </summary>
		public string tag
		{
			get { return gameObjectValue.tag; }
			set { gameObjectValue.tag = value; }
		}

		/// <summary>
		/// An undefined tag simply compares unequal here, while Unity reports an error for it.
		/// </summary>
		public bool CompareTag(string value)
		{
			return gameObjectValue.tag == value;
		}

		public T GetComponent<T>()
		{
			return gameObjectValue.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return gameObjectValue.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return gameObjectValue.GetComponents<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return gameObjectValue.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return gameObjectValue.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return gameObjectValue.GetComponentInParent<T>();
		}

		internal virtual bool IsEnabled
		{
			get { return true; }
		}

		// Awake once the object is first active; OnEnable/OnDisable as it goes live or not.
		internal void Refresh()
		{
			if (destroyed || gameObjectValue.destroyed)
				return;
			bool active = gameObjectValue.activeInHierarchy;
			if (active && !awoken)
			{
				awoken = true;
				EngineHost.Send(this, "Awake");
				if (destroyed || gameObjectValue.destroyed)
					return;
				active = gameObjectValue.activeInHierarchy;
			}
			bool live = active && IsEnabled;
			if (live && !enabledLive)
			{
				enabledLive = true;
				EngineHost.Send(this, "OnEnable");
			}
			else if (!live && enabledLive)
			{
				enabledLive = false;
				EngineHost.Send(this, "OnDisable");
			}
		}

		internal void Teardown(bool wasActive)
		{
			if (enabledLive)
			{
				enabledLive = false;
				EngineHost.Send(this, "OnDisable");
			}
			if (awoken)
				EngineHost.Send(this, "OnDestroy");
			EngineHost.CancelInvokesOf(this);
		}

		internal override void DestroyNow()
		{
			if (destroyed || this is Transform)
				return;
			Teardown(gameObjectValue.activeInHierarchy);
			if (this is MonoBehaviour mb)
				EngineHost.StopCoroutinesOf(mb);
			destroyed = true;
			gameObjectValue.components.Remove(this);
		}
	}

	public partial class Behaviour : Component
	{
		internal bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value)
					return;
				enabledValue = value;
				Refresh();
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledLive; }
		}

		internal override bool IsEnabled
		{
			get { return enabledValue; }
		}
	}

	public partial class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine);
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = EngineHost.FindMethod(GetType(), methodName);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 1 ? new object[] { value } : new object[0];
			Coroutine c = EngineHost.StartCoroutine(this, (IEnumerator)m.Invoke(this, args));
			if (c != null)
				c.methodName = methodName;
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			EngineHost.StopCoroutine(this, c => c.routine == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			EngineHost.StopCoroutine(this, c => c == routine);
		}

		public void StopCoroutine(string methodName)
		{
			EngineHost.StopCoroutine(this, c => c.methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			EngineHost.StopCoroutine(this, c => true);
		}

		public void Invoke(string methodName, float time)
		{
			EngineHost.AddInvoke(this, methodName, time);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
