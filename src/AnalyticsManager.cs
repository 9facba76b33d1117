/*
 * Static wrappers that forward analytics calls to the Adobe Mobile SDK. The three lifecycle calls
 * are forwarded only when running on Android and do nothing on other platforms. State and action
 * tracking are forwarded on every platform, and context data defaults to null.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsManager : MonoBehaviour {
	public static void SetContext() {
		if (Application.platform == RuntimePlatform.Android) {
			com.adobe.mobile.ADBMobile.SetContext();
			
		}
	}
	
	public static void CollectLifecycleData() {
		if (Application.platform == RuntimePlatform.Android) {
			com.adobe.mobile.ADBMobile.CollectLifecycleData();
		}
	}
	
	public static void PauseCollectingLifecycleData() {
		if (Application.platform == RuntimePlatform.Android) {
			com.adobe.mobile.ADBMobile.PauseCollectingLifecycleData();
		}
	}

	// states
	public static void TrackState(string stateName, Dictionary<string, object> contextData=null) {
		com.adobe.mobile.ADBMobile.TrackState(stateName, contextData);
	}

	// actions
	public static void TrackAction(string actionName, Dictionary<string, object> contextData=null) {
		com.adobe.mobile.ADBMobile.TrackAction(actionName, contextData);
	}
}
