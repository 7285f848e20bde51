using UnityEngine;

/// <summary>
/// Analytics events with their JSON parameters; the analytics service is the phone's, so they are logged.
/// </summary>
public static class FirebaseAnalyticsUtil
{
    public static void SendEvent(string eventName, string jsonParams)
    {
        Debug.Log("+++ FirebaseAnalytics: " + eventName + " " + jsonParams);
    }
}
