// Stand-in for the Google Analytics for Unity plug-in (GoogleAnalyticsV4): each screen or event hit
// is printed as one line. instance is ready without a scene object: a hidden DontDestroyOnLoad
// object is made on first use, again after a reset.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    static GoogleAnalyticsV4 _instance;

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

    public void LogScreen(string title) => Debug.Log("[GoogleAnalytics] screen \"" + title + "\"");

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("[GoogleAnalytics] event \"" + eventCategory + "\" / \"" + eventAction + "\" / \"" + eventLabel + "\" / " + value);
    }
}
