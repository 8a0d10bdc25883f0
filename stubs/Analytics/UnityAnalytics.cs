// Stand-in for Unity Analytics' UnityAnalytics (the old Cloud SDK): prints each event, sends nothing.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Cloud.Analytics
{
    public static class UnityAnalytics
    {
        public static void StartSDK(string appId)
        {
            // Only prints the app id; unlike the real SDK, no session is started and nothing is
            // ever sent.
            Debug.Log("UnityAnalytics start: " + appId);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? string.Empty
                : "/" + string.Join(",", eventData.Select(p => p.Key + "=" + Show(p.Value)));
            Debug.Log("UnityAnalytics event: " + customEventName + data);
        }

        private static string Show(object value)
        {
            IEnumerable list = value as IEnumerable;
            return list != null && !(value is string) ? "[" + string.Join(",", list.Cast<object>()) + "]" : value + string.Empty;
        }
    }
}
