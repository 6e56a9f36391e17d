/*
 * Lowers the render resolution by a scale factor while keeping the screen's aspect ratio, and caps
 * the frame rate. A static flag makes only the first Start in the process apply these settings.
 */
using UnityEngine;

namespace Assets.Content.Scripts.Core.UI.Utils
{
    public class PerfomanceOptimizer : MonoBehaviour
    {
        private int width;
        private int height;
        private float ratio;
        [Range(0.5f, 1f)]
        public float targetScreenSize = 1f;
        [Range(15, 60)]
        public int targetFPS = 45;

        private static bool _optimized = false;

        void Start()
        {
            if (_optimized)
            {
                return;
            }

            width = Screen.width;
            height = Screen.height;
            // Example: a 1920×1080 screen gives a ratio of about 1.778.
            ratio = width / (float)height;

            ChangeResolution();

            Application.targetFrameRate = targetFPS;

            _optimized = true;
        }

        public void ChangeResolution()
        {
            // Relies on Start having filled in height and ratio. Example: 1080 with a scale of
            // 0.75 gives 1440×810.
            int newWidth = (int)(height * ratio * targetScreenSize);
            int newHeight = (int)(height * targetScreenSize);

            Screen.SetResolution(newWidth, newHeight, Screen.fullScreen);
        }
    }
}
