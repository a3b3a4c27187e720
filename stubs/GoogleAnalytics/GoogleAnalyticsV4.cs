// Stand-in for Google Analytics for Unity (GoogleAnalyticsV4 and its hit builders): prints the hits it was sent, sends nothing.
using System;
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

    /// <summary>
    /// This only prints the screen name; Google Analytics for Unity sends it as a screen view hit.
    /// </summary>
    public void LogScreen(AppViewHitBuilder builder) { Send("screen " + builder.GetScreenName()); }

    public void LogEvent(EventHitBuilder builder)
    {
        Send("event " + builder.GetEventCategory() + "/" + builder.GetEventAction() + "/" + builder.GetEventLabel() + "/" + builder.GetEventValue());
    }

    /// <summary>Prints the hit, as "screen NAME" or "event CATEGORY/ACTION/LABEL/VALUE".</summary>
    private void Send(string hit)
    {
        Console.WriteLine("GoogleAnalytics: " + (dryRun ? "dry-run " : "") + "hit " + hit);
    }
}
