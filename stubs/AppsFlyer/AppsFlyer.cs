// Stand-in for the AppsFlyer SDK: prints what it is asked to track and keeps it.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    public static readonly List<string> TrackedEvents = new List<string>();
    public static void setIsDebug(bool debug) { }
    public static void setAppID(string appId) { }
    public static void init(string devKey) { Debug.Log("[appsflyer] started"); }
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string line = eventName + " " + Newtonsoft.Json.JsonConvert.SerializeObject(eventValues);
        TrackedEvents.Add(line);
        Debug.Log("[appsflyer] " + line);
    }
}
