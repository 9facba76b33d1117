// Stand-in for UnityEngine's DefaultExecutionOrder (engine not available here): the project's script execution order.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public class DefaultExecutionOrder : Attribute
	{
		public int order;

		public DefaultExecutionOrder(int order)
		{
			this.order = order;
		}
	}

	public sealed partial class GameObject
	{
		// In a tree coming live, components of a type with a negative order get Awake and OnEnable
		// before the rest (lowest first), as Unity's script execution order does.
		static void RefreshEarly(GameObject go)
		{
			List<Component> early = new List<Component>();
			CollectEarly(go, early);
			foreach (Component c in early.OrderBy(Order))
				c.Refresh();
		}

		static void CollectEarly(GameObject go, List<Component> early)
		{
			foreach (Component c in go.components)
				if (Order(c) < 0)
					early.Add(c);
			foreach (Transform child in go.transformValue.children)
				CollectEarly(child.gameObject, early);
		}

		static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();

		internal static int Order(Component c)
		{
			int order;
			if (!orders.TryGetValue(c.GetType(), out order))
			{
				DefaultExecutionOrder attribute = (DefaultExecutionOrder)Attribute.GetCustomAttribute(c.GetType(), typeof(DefaultExecutionOrder));
				orders[c.GetType()] = order = attribute == null ? 0 : attribute.order;
			}
			return order;
		}
	}
}
