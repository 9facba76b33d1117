using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The UniWebView transition edge. This is the edge which the web view transition will use to play transition animation.
/// </summary>
public enum UniWebViewTransitionEdge {
	/// <summary>
	/// None is 0, so a field of this type that is never set means no transition edge.
	/// </summary>
	None = 0,
	Top,
	Left,
	Bottom,
	Right
}

/// <summary>
/// The position of the web view toolbar.
/// </summary>
public enum UniWebViewToolbarPosition {
	/// <summary>
	/// Top is 0, so a position that is never set is Top.
	/// </summary>
	Top,
	Bottom
}

[System.Serializable]
public class UniWebViewNativeResultPayload {
	/// <summary>
	/// The payload id.
	/// </summary>
	public string identifier;
	
	/// <summary>
	/// The payload result code.
	/// </summary>
	public string resultCode;
	
	/// <summary>
	/// The result data.
	/// </summary>
	public string data;
}
