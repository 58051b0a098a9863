// Stand-in for Unity's Camera, Screen and Cursor: camera settings, point conversion for a camera looking along +z, and the window's size.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>
    /// Converts points for an orthographic camera, as in a 2D project, at its transform's position looking along +z (its
    /// rotation is ignored), over its viewport rect of the Screen.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);
        [SerializeField] float m_Depth;
        [SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        [SerializeField] Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        [SerializeField] int m_CullingMask = -1;

        /// <summary>The first enabled camera tagged "MainCamera" on an active GameObject of the loaded scenes.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                    if (camera.enabled && camera.CompareTag("MainCamera")) return camera;
                return null;
            }
        }

        /// <summary>The viewport as fractions of the screen.</summary>
        public Rect rect
        {
            get => m_Rect;
            set => m_Rect = new Rect(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y), Mathf.Clamp01(value.width), Mathf.Clamp01(value.height));
        }

        public float depth { get => m_Depth; set => m_Depth = value; }
        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }

        /// <summary>The viewport in pixels.</summary>
        Rect pixelRect => new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height);

        float aspect
        {
            get
            {
                Rect pixels = pixelRect;
                return pixels.height > 0f ? pixels.width / pixels.height : 1f;
            }
        }

        /// <summary>Pixels from the screen's bottom left; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            float distance = position.z - eye.z;
            float halfHeight = m_OrthographicSize, halfWidth = halfHeight * aspect;
            Rect pixels = pixelRect;
            float vx = halfWidth == 0f ? 0.5f : (position.x - eye.x) / (2f * halfWidth) + 0.5f;
            float vy = halfHeight == 0f ? 0.5f : (position.y - eye.y) / (2f * halfHeight) + 0.5f;
            return new Vector3(pixels.x + vx * pixels.width, pixels.y + vy * pixels.height, distance);
        }

        /// <summary>The world point under a pixel, at position.z in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            float halfHeight = m_OrthographicSize, halfWidth = halfHeight * aspect;
            Rect pixels = pixelRect;
            float vx = pixels.width == 0f ? 0.5f : (position.x - pixels.x) / pixels.width;
            float vy = pixels.height == 0f ? 0.5f : (position.y - pixels.y) / pixels.height;
            return new Vector3(eye.x + (vx - 0.5f) * 2f * halfWidth, eye.y + (vy - 0.5f) * 2f * halfHeight, eye.z + position.z);
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }

        public override string ToString() => $"{width} x {height}";
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// <summary>The game window (1024 x 768, windowed, at the start) on a 1920 x 1080 display.</summary>
    public static class Screen
    {
        static readonly Resolution _display = new Resolution { width = 1920, height = 1080 };

        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>The display's resolution, whatever the window's size.</summary>
        public static Resolution currentResolution => _display;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = Math.Max(1, width);
            Screen.height = Math.Max(1, height);
            fullScreen = fullscreen;
        }

        internal static void Reset()
        {
            SetResolution(1024, 768, false);
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
