// Stand-in for the AppsFlyer attribution tracker: every call is only written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public static void setCustomerUserID(string id) { Debug.Log("AppsFlyer: customer user ID " + id); }

    public static void setAppsFlyerKey(string key) { Debug.Log("AppsFlyer: dev key set"); }

    public static void setAppID(string appID) { Debug.Log("AppsFlyer: app ID " + appID); }

    public static void setGCMProjectNumber(string projectNumber) { Debug.Log("AppsFlyer: GCM project number " + projectNumber); }

    // No conversion data ever comes back, so the named callbacks are never called.
    public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
    {
        Debug.Log("AppsFlyer: conversion data requested for " + callbackObject);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string data = eventValues == null ? string.Empty : string.Join(", ", eventValues.Select(kv => kv.Key + "=" + kv.Value));
        Debug.Log("AppsFlyer: " + eventName + " {" + data + "}");
    }
}
