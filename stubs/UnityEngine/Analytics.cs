// Stand-in for the Unity engine: Unity Analytics custom events (UnityEngine.Analytics), logged only.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string data = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
			Debug.Log("[Analytics] " + customEventName + " {" + data + "}");
			return AnalyticsResult.Ok;
		}
	}
}
