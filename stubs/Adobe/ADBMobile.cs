// Stand-in for Adobe's mobile analytics SDK class com.adobe.mobile.ADBMobile (an ad/analytics service, not rebuilt here):
// records each call in a list a test can read and logs it.
using System.Collections.Generic;
using UnityEngine;

namespace com.adobe.mobile
{
	public static class ADBMobile
	{
		public class Call
		{
			public string method;
			public string name;
			public Dictionary<string, object> contextData;
		}

		// Host side: the calls made since the last engine reset, oldest first.
		public static readonly List<Call> calls = new List<Call>();

		static ADBMobile()
		{
			EngineHost.OnReset += calls.Clear;
		}

		public static void SetContext()
		{
			Record("SetContext", null, null);
		}

		public static void CollectLifecycleData()
		{
			Record("CollectLifecycleData", null, null);
		}

		public static void PauseCollectingLifecycleData()
		{
			Record("PauseCollectingLifecycleData", null, null);
		}

		public static void TrackState(string state, Dictionary<string, object> cdata)
		{
			Record("TrackState", state, cdata);
		}

		public static void TrackAction(string action, Dictionary<string, object> cdata)
		{
			Record("TrackAction", action, cdata);
		}

		static void Record(string method, string name, Dictionary<string, object> cdata)
		{
			calls.Add(new Call { method = method, name = name, contextData = cdata });
			string data = "";
			if (cdata != null)
				foreach (KeyValuePair<string, object> pair in cdata)
					data += " " + pair.Key + "=" + pair.Value;
			Debug.Log("ADBMobile." + method + (name == null ? "" : " " + name) + data);
		}
	}
}
