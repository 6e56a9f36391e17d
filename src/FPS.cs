/*
 * Shows a frames-per-second counter in the top-left corner. Update counts frames and recomputes
 * the average every half second of real time. OnGUI draws the latest value.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
    float lastInterval;
    float frames = 0;
    float fps;
    float updateInterval = 0.5F;

    GUIStyle style = new GUIStyle();

    void Start()
    {
        style.normal.textColor = Color.green;
        style.fontSize = 18;
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    void OnGUI()
    {
        GUI.Label(new Rect(5, 5, 100, 50), string.Format("FPS:{0}", fps), style);
    }

    void Update()
    {
        ++frames;
        float timeNow = Time.realtimeSinceStartup;
        // Real time is used, so the reading is unaffected by Time.timeScale.
        if (timeNow > lastInterval + updateInterval)
        {
            // Example: 30 frames over 0.52 s gives about 57.7.
            fps = frames / (timeNow - lastInterval);
            frames = 0;
            lastInterval = timeNow;
        }
    }
}
