// Stand-in for UnityEngine.Analytics (Unity Analytics): records custom events in memory and sends nothing.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        // Every event the game reported, oldest first (name, copy of its parameters). For the host and tests.
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> recorded =
            new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static void Custom(string customEventName, IDictionary<string, object> eventData)
        {
            Dictionary<string, object> copy = eventData == null
                ? new Dictionary<string, object>()
                : new Dictionary<string, object>(eventData);
            recorded.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName, copy));
        }
    }
}
