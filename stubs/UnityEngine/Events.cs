// Stand-in for UnityEngine.Events (engine not available here): UnityAction and a UnityEvent holding runtime listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public partial class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
				call();
		}
	}
}
