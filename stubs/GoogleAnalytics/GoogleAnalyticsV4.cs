// Stand-in for the Google Analytics for Unity plug-in (GoogleAnalyticsV4): each screen or event hit
// is printed as one line and kept in HostHits (cleared by Host.WorldReset). instance is ready
// without a scene object: a hidden DontDestroyOnLoad object is made on first use, again after a reset.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public sealed class Hit
    {
        public readonly string Screen, Category, Action, Label;
        public readonly long Value;

        internal Hit(string screen, string category, string action, string label, long value)
        {
            Screen = screen; Category = category; Action = action; Label = label; Value = value;
        }

        public override string ToString()
        {
            return Screen != null ? "screen \"" + Screen + "\""
                : "event \"" + Category + "\" / \"" + Action + "\" / \"" + Label + "\" / " + Value;
        }
    }

    static GoogleAnalyticsV4 _instance;
    static readonly List<Hit> hits = new List<Hit>();

    static GoogleAnalyticsV4()
    {
        Host.WorldReset += hits.Clear;
    }

    public static IReadOnlyList<Hit> HostHits => hits;

    public static GoogleAnalyticsV4 instance
    {
        get
        {
            if (!_instance)
            {
                var go = new GameObject("GoogleAnalyticsV4");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<GoogleAnalyticsV4>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (!_instance) _instance = this;
    }

    public void LogScreen(string title) => Send(new Hit(title, null, null, null, 0));

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Send(new Hit(null, eventCategory, eventAction, eventLabel, value));
    }

    static void Send(Hit hit)
    {
        hits.Add(hit);
        Debug.Log("[GoogleAnalytics] " + hit);
    }
}
