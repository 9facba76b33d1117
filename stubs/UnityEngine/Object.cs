// Stand-in for UnityEngine.Object (engine not available here): identity, destroy and instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		static int nextInstanceID = 1;
		readonly int instanceID = nextInstanceID++;
		internal bool destroyed;
		string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return instanceID;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && destroyed;
		}

		public override int GetHashCode()
		{
			return instanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj == null)
				return;
			EngineHost.DestroyLater(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj == null)
				return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// A child object or a component on one moves its whole root tree here; Unity accepts
			// only root objects and components on them, and logs a warning for any other.
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.dontDestroyScene);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in FindObjectsOfType(type))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in FindObjectsOfType(typeof(T)))
				found.Add((T)o);
			return found.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.AllLive())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsAssignableFrom(typeof(GameObject)))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && c)
						found.Add(c);
			}
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)InstantiateObject(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)InstantiateObject(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
		{
			return (T)InstantiateObject(original, parent, instantiateInWorldSpace, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)InstantiateObject(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)InstantiateObject(original, parent, true, position, rotation);
		}

		static Object InstantiateObject(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneHierarchy(sourceGo, map);
			foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			clone.name = sourceGo.name + "(Clone)";
			Transform t = clone.transform;
			if (parent != null)
				t.SetParent(parent, worldStays);
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			clone.MoveToScene(parent != null ? parent.root.gameObject.sceneData : SceneManagement.SceneManager.activeScene);
			foreach (Object copy in map.Values)
				if (copy is GameObject built)
					built.building = false;
			GameObject.RefreshTree(clone);
			return map[original];
		}

		static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, true);
			copy.building = true;
			map[source] = copy;
			copy.activeSelfValue = source.activeSelfValue;
			copy.layer = source.layer;
			copy.tag = source.tag;
			Transform st = source.transform, ct = copy.transform;
			if (st.GetType() != ct.GetType())
				ct = copy.ReplaceTransform(st.GetType());
			map[st] = ct;
			CopyFields(st, ct, map);
			ct.localPositionValue = st.localPositionValue;
			ct.localRotationValue = st.localRotationValue;
			ct.localScaleValue = st.localScaleValue;
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				map[c] = cc;
				if (c is Behaviour b)
					((Behaviour)cc).enabledValue = b.enabledValue;
			}
			foreach (Transform child in st.children)
			{
				GameObject childCopy = CloneHierarchy(child.gameObject, map);
				childCopy.transform.parentValue = ct;
				ct.children.Add(childCopy.transform);
			}
			return copy;
		}

		static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(GameObject) };
		static readonly Assembly stubAssembly = typeof(Object).Assembly;

		// Copies what Unity would serialize: public or [SerializeField] fields for game types,
		// every field of the stand-ins' own types; references into the copied tree point into the copy.
		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (Type type = source.GetType(); type != null && !engineBases.Contains(type); type = type.BaseType)
			{
				bool stub = type.Assembly == stubAssembly;
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!stub && !IsSerialized(f))
						continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType))
						continue;
					object value = f.GetValue(source);
					if (!stub && !IsSerializableType(f.FieldType))
						continue;
					f.SetValue(target, CloneValue(value, map, stub));
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral)
				return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			// Arrays of arrays, and lists of lists through the generic branch, pass here by
			// recursion, though Unity's serializer skips such nested containers.
			if (t.IsArray)
				return IsSerializableType(t.GetElementType());
			if (t.IsGenericType)
				return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializableType(t.GetGenericArguments()[0]);
			// Any struct passes, even a game's own struct without [Serializable], which Unity's
			// serializer would leave out.
			if (t.IsValueType)
				return true;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CloneValue(object value, Dictionary<Object, Object> map, bool shallowOther)
		{
			// A null field of a game's [Serializable] class type stays null in the copy; Unity's
			// serializer gives such a field a new default instance.
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
				return value;
			if (value is Object o)
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(CloneValue(array.GetValue(i), map, shallowOther), i);
				return copy;
			}
			Type t = value.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					copy.Add(CloneValue(item, map, shallowOther));
				return copy;
			}
			// A game's [Serializable] struct is copied field by field too, so references it holds are remapped.
			if ((t.IsValueType && t.Assembly == stubAssembly) || shallowOther || !t.IsDefined(typeof(SerializableAttribute), false))
				return value;
			object clone = Activator.CreateInstance(t, true);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (IsSerialized(f) && IsSerializableType(f.FieldType))
					f.SetValue(clone, CloneValue(f.GetValue(value), map, false));
			return clone;
		}
	}
}
