// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIUtility), Gizmos, ScreenCapture and Event, as the
// game's debug windows and gizmos use them. Nothing is drawn: label texts are kept for the host, a window runs its function
// once and returns its rect, a button is pressed only through GUILayout.PressButton, and a screenshot is a blank PNG of the
// screen's size.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public FontStyle fontStyle { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        /// <summary>Host hook (not a Unity API): the texts labelled by this frame's OnGUI calls, GUILayout's too.</summary>
        public static readonly List<string> Labels = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style) => Labels.Add(text);
    }

    public static class GUILayout
    {
        static readonly List<string> _pressed = new List<string>();

        /// <summary>Runs the window's function once and returns the rect unchanged.</summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text)
        {
            func(id);
            return screenRect;
        }

        public static void Label(string text) => GUI.Labels.Add(text);

        /// <summary>True once for each earlier PressButton with the same text, else false.</summary>
        public static bool Button(string text) => _pressed.Remove(text);

        public static int SelectionGrid(int selected, string[] texts, int xCount) => selected;

        /// <summary>Host hook (not a Unity API): the next Button call with this text returns true.</summary>
        public static void PressButton(string text) => _pressed.Add(text);
    }

    public static class GUIUtility
    {
        /// <summary>Held in memory; the system clipboard is not touched.</summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank (black, opaque) PNG of Screen.width x Screen.height at once, the stand-in for the rendered frame.</summary>
        public static void CaptureScreenshot(string filename)
        {
            int width = Math.Max(1, Screen.width), height = Math.Max(1, Screen.height);
            try
            {
                File.WriteAllBytes(filename, BlankPng(width, height));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Unity logs a failed capture instead of throwing into the caller.
                Debug.LogError($"Failed to store screen shot ({filename}): {e.Message}");
            }
        }

        /// <summary>An 8-bit RGB PNG with every pixel black.</summary>
        internal static byte[] BlankPng(int width, int height)
        {
            var raw = new byte[(long)(width * 3 + 1) * height];
            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true)) zlib.Write(raw, 0, raw.Length);

            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });
            var header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            var chunk = new byte[data.Length + 12];
            WriteBigEndian(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
            Array.Copy(data, 0, chunk, 8, data.Length);
            WriteBigEndian(chunk, 8 + data.Length, (int)Crc32(chunk, 4, data.Length + 4));
            png.Write(chunk, 0, chunk.Length);
        }

        static void WriteBigEndian(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static uint Crc32(byte[] data, int offset, int count)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }

    /// <summary>Only named by an alias in the game (using Event = UnityEngine.Event).</summary>
    public class Event { }
}
