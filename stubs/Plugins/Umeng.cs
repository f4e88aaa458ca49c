// Stand-in for the Umeng analytics SDK (Umeng.Analytics), written from what the scripts call. Not the SDK's code.
// Nothing is sent anywhere: each call is written to the log.
using UnityEngine;

namespace Umeng
{
    public static class Analytics
    {
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) =>
            Debug.Log("Umeng: start, app key " + appKey + ", channel " + channelId);

        public static void Event(string eventId, string label) =>
            Debug.Log("Umeng: event " + eventId + " (" + label + ")");
    }
}
