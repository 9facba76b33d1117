// Stand-in for UnityEngine.UI and RectTransform (engine not available here): the UI components keep their values and show nothing.
using UnityEngine.Events;

namespace UnityEngine
{
	public partial class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		// Anchors are taken as meeting at the parent's pivot, so the anchored position is the local x and y.
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}
}

namespace UnityEngine.UI
{
	public partial class Graphic : MonoBehaviour
	{
		public Color color = Color.white;
	}

	public partial class Text : Graphic
	{
		public string text = "";
	}

	public partial class Button : MonoBehaviour
	{
		public partial class ButtonClickedEvent : UnityEvent
		{
		}

		// The runtime listeners belong to this button: a copy made by Instantiate starts with its own, as in Unity.
		ButtonClickedEvent clickEvent;
		int clickEventOwner;

		public ButtonClickedEvent onClick
		{
			get
			{
				if (clickEvent == null || clickEventOwner != GetInstanceID())
				{
					clickEvent = new ButtonClickedEvent();
					clickEventOwner = GetInstanceID();
				}
				return clickEvent;
			}
		}
	}

	public partial class Scrollbar : MonoBehaviour
	{
		public float size;
	}

	public partial class ScrollRect : MonoBehaviour
	{
		public Scrollbar horizontalScrollbar;
		public Scrollbar verticalScrollbar;
	}

	public partial class CanvasScaler : MonoBehaviour
	{
		public Vector2 referenceResolution = new Vector2(800f, 600f);
	}
}
