// Stand-in for UnityEngine.GameObject (engine not available here): components, activation and lookup.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool building;
		internal SceneData sceneData;
		Transform transformValue;

		/// <summary>
		/// Any int is kept here, while Unity's layer setter rejects values outside 0 to 31 with an
		/// error.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string may be assigned, while Unity throws for a tag that is not defined in the
		/// project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
			MoveToScene(SceneManager.activeScene);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool detached)
		{
			this.name = name;
			transformValue = new Transform();
			Attach(transformValue);
		}

		public Transform transform
		{
			get { return transformValue; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Scene scene
		{
			get { return new Scene(transformValue.root.gameObject.sceneData); }
		}

		public bool activeSelf
		{
			get { return activeSelfValue; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || building || transformValue.root.gameObject.sceneData == null)
					return false;
				for (Transform t = transformValue; t != null; t = t.parentValue)
					if (!t.gameObject.activeSelfValue)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value)
				return;
			activeSelfValue = value;
			RefreshTree(this);
		}

		public bool CompareTag(string value)
		{
			return tag == value;
		}

		internal void Attach(Component c)
		{
			c.gameObjectValue = this;
			components.Add(c);
		}

		internal Transform ReplaceTransform(Type type)
		{
			Transform old = transformValue;
			Transform t = (Transform)Activator.CreateInstance(type, true);
			t.gameObjectValue = this;
			components[components.IndexOf(old)] = t;
			transformValue = t;
			return t;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == transformValue.GetType())
					return transformValue;
				Transform old = transformValue;
				Transform t = ReplaceTransform(type);
				t.CopyFrom(old);
				return t;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			foreach (object attr in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type required in ((RequireComponent)attr).types)
					if (required != null && GetComponent(required) == null)
						AddComponent(required);
			c.Refresh();
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					found.Add(t);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			foreach (T c in GetComponentsInChildren<T>(includeInactive))
				return c;
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(this, found, includeInactive);
			return found.ToArray();
		}

		// The object the search starts on is always searched; inactive children only with includeInactive.
		static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
		{
			found.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transformValue.children.ToArray())
				if (includeInactive || child.gameObject.activeInHierarchy)
					Collect(child.gameObject, found, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transformValue; t != null; t = t.parentValue)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && c is Object o && o)
					return c;
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in AllLive())
			{
				if (!go.activeInHierarchy)
					continue;
				if (name.Contains("/"))
				{
					string path = name.TrimStart('/');
					Transform root = go.transform;
					if (root.parentValue == null && path.StartsWith(go.name + "/"))
					{
						Transform found = root.Find(path.Substring(go.name.Length + 1));
						if (found != null && found.gameObject.activeInHierarchy)
							return found.gameObject;
					}
				}
				else if (go.name == name)
					return go;
			}
			return null;
		}

		/// <summary>
		/// An undefined tag just finds nothing and gives null here, while Unity throws for a tag
		/// not defined in the project.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in AllLive())
				if (go.activeInHierarchy && go.tag == tag)
					return go;
			return null;
		}

		internal void MoveToScene(SceneData target)
		{
			if (sceneData != null)
				sceneData.roots.Remove(this);
			sceneData = target;
			if (target != null && transformValue.parentValue == null && !target.roots.Contains(this))
				target.roots.Add(this);
		}

		// Every object in a loaded scene, parents before children.
		internal static List<GameObject> AllLive()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (SceneData s in SceneManager.loadedScenes)
				foreach (GameObject root in s.roots.ToArray())
					AddTree(root, all);
			return all;
		}

		static void AddTree(GameObject go, List<GameObject> all)
		{
			if (go.destroyed)
				return;
			all.Add(go);
			foreach (Transform child in go.transformValue.children.ToArray())
				AddTree(child.gameObject, all);
		}

		// Brings every component below go to the state its activation asks for (Awake, OnEnable, OnDisable).
		internal static void RefreshTree(GameObject go, bool top = true)
		{
			if (go.destroyed)
				return;
			if (top)
				RefreshEarly(go);
			foreach (Component c in go.components.ToArray())
				c.Refresh();
			if (!go.activeInHierarchy)
				EngineHost.StopCoroutinesOf(go);
			foreach (Transform child in go.transformValue.children.ToArray())
				RefreshTree(child.gameObject, false);
		}

		internal override void DestroyNow()
		{
			if (destroyed)
				return;
			bool wasActive = activeInHierarchy;
			// As in Unity, a component's OnDisable/OnDestroy still sees the children it reaches alive.
			foreach (Component c in components.ToArray())
				c.Teardown(wasActive);
			foreach (Transform child in transformValue.children.ToArray())
				child.gameObject.DestroyNow();
			EngineHost.StopCoroutinesOf(this);
			destroyed = true;
			foreach (Component c in components)
				c.destroyed = true;
			Transform parent = transformValue.parentValue;
			if (parent != null)
				parent.children.Remove(transformValue);
			else if (sceneData != null)
				sceneData.roots.Remove(this);
		}
	}
}
