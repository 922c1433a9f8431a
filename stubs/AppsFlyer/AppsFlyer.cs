// Stands in for the AppsFlyer plug-in (the static class AppsFlyer): prints its setup and each event with its values
// through UnityEngine.Debug.Log ("AppsFlyer: <event> {key=value, ...}"). No test hooks: read the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("AppsFlyer: key set");
    }

    public static void setAppID(string appId)
    {
        Debug.Log("AppsFlyer: app id " + appId);
    }

    public static void init(string devKey, string callbackObject)
    {
        Debug.Log("AppsFlyer: started (callbacks to " + callbackObject + ")");
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        var values = eventValues == null ? "" : string.Join(", ", eventValues.Select(kv => kv.Key + "=" + kv.Value));
        Debug.Log("AppsFlyer: " + eventName + " {" + values + "}");
    }
}
