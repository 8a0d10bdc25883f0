// Stand-in for the Facebook SDK's FB: never initialised (nothing calls FB.Init), so the app logs no FB events.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FB
{
    public static bool IsInitialized { get { return false; } }

    public static class AppEvents
    {
        public static void LogEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("FB event: " + logEvent + "/" + valueToSum
                      + (parameters == null ? string.Empty : "/" + string.Join(",", parameters.Select(p => p.Key + "=" + p.Value))));
        }
    }
}
