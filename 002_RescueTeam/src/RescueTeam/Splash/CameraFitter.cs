/*
 * When the screen is narrower than the target aspect ratio, letterboxes the attached camera and
 * adds a black background camera behind it. When FitWidth is set, it also makes every canvas
 * scaler match width.
 */
using UnityEngine;

namespace RescueTeam.Splash
{
    public class CameraFitter : MonoBehaviour
    {
        public bool FitWidth = false;

        private void Awake()
        {
            Camera camera = GetComponent<Camera>();

            if (ScreensizeManager.FactAspectRatio >= ScreensizeManager.TargetAspectRatio) return;

            // With a 5:4 screen (1.25) against a 4:3 target (1.333), letterbox is 0.9375, leaving
            // bars of 0.03125 of the height top and bottom.
            float letterbox = ScreensizeManager.FactAspectRatio / ScreensizeManager.TargetAspectRatio;

            camera.rect = new Rect(0, (1f - letterbox) / 2, 1, letterbox);

            Camera background = new GameObject("BackgroundCam", typeof(Camera)).GetComponent<Camera>();
            background.depth = -100;
            background.clearFlags = CameraClearFlags.SolidColor;
            background.backgroundColor = Color.black;
            // A culling mask of 0 renders no objects, so this camera only clears the bars to
            // black.
            background.cullingMask = 0;

            if (!FitWidth) return;

            var scalers = FindObjectsOfType<UnityEngine.UI.CanvasScaler>();

            foreach (var scaler in scalers)
            {
                scaler.matchWidthOrHeight = 0;
            }
        }
    }
}
