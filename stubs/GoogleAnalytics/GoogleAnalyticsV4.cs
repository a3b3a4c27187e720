// Stand-in for Google Analytics for Unity (GoogleAnalyticsV4 and its hit builders): keeps the hits it was sent, sends nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventHitBuilder
{
    private string eventCategory = string.Empty, eventAction = string.Empty, eventLabel = string.Empty;
    private long eventValue;

    public EventHitBuilder SetEventCategory(string eventCategory) { this.eventCategory = eventCategory; return this; }
    public EventHitBuilder SetEventAction(string eventAction) { this.eventAction = eventAction; return this; }
    public EventHitBuilder SetEventLabel(string eventLabel) { this.eventLabel = eventLabel; return this; }
    public EventHitBuilder SetEventValue(long eventValue) { this.eventValue = eventValue; return this; }

    public string GetEventCategory() { return eventCategory; }
    public string GetEventAction() { return eventAction; }
    public string GetEventLabel() { return eventLabel; }
    public long GetEventValue() { return eventValue; }
}

public class AppViewHitBuilder
{
    private string screenName = string.Empty;

    public AppViewHitBuilder SetScreenName(string screenName) { this.screenName = screenName; return this; }
    public string GetScreenName() { return screenName; }
}

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public string bundleVersion = string.Empty;
    public bool dryRun = false;

    /// <summary>Stand-in: every hit sent, as "screen NAME" or "event CATEGORY/ACTION/LABEL/VALUE".</summary>
    public readonly List<string> hits = new List<string>();
    public bool sessionRunning { get; private set; }

    public void StartSession()
    {
        sessionRunning = true;
        Console.WriteLine("GoogleAnalytics: session started");
    }

    public void StopSession()
    {
        if (!sessionRunning) return;
        sessionRunning = false;
        Console.WriteLine("GoogleAnalytics: session stopped");
    }

    public void Dispose() { sessionRunning = false; }

    public void LogScreen(string title) { Send("screen " + title); }
    public void LogScreen(AppViewHitBuilder builder) { LogScreen(builder.GetScreenName()); }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Send("event " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
    }

    public void LogEvent(EventHitBuilder builder)
    {
        LogEvent(builder.GetEventCategory(), builder.GetEventAction(), builder.GetEventLabel(), builder.GetEventValue());
    }

    private void Send(string hit)
    {
        hits.Add(hit);
        Console.WriteLine("GoogleAnalytics: " + (dryRun ? "dry-run " : "") + "hit " + hit);
    }
}
