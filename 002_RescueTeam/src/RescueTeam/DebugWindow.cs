/*
 * Debug overlay that is enabled only when a file named "debug" exists in the profiles folder, and
 * that otherwise destroys itself in Awake. When enabled, it survives scene loads and counts every
 * logged error and exception. For each one it appends the message, Unity's stack trace and a
 * managed stack trace to a single string. An on-screen window shows the count and copies that
 * string to the clipboard.
 */
using System.Diagnostics;
using System.IO;
using Belmera.Utils.Singleton;
using UnityEngine;
using RescueTeam.Profiles;

namespace RescueTeam
{
    public class DebugWindow : MonoBehaviour
    {
        private int _errorsCount;

        private string _fullLog;

        private void Awake()
        {
            _fullLog = string.Empty;

            var filepath = Path.Combine(SceneSingleton<ProfileManager>.Instance.ProfilesPath, "debug");
            if (File.Exists(filepath))
            {
                // Kept across scene loads so that errors from later scenes accumulate in the same
                // log.
                DontDestroyOnLoad(gameObject);
                
                Application.logMessageReceived += LogCallback;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            // This runs on both paths. Removing a handler that was never added has no effect.
            Application.logMessageReceived -= LogCallback;
        }

        private void OnGUI()
        {
            // Fixed window id 1005. The window is 200 pixels wide and pinned to the top-right, and
            // its zero height lets GUILayout size it to its contents.
            GUILayout.Window(1005, new Rect(Screen.width - 200, 0, 200, 0), DrawDebugMenu, "Debug");
        }

        private void DrawDebugMenu(int id)
        {
            GUILayout.Label("Errors count: " + _errorsCount);
            if (GUILayout.Button("Copy log to the clipboard"))
            {
                GUIUtility.systemCopyBuffer = _fullLog;
            }
        }

        private void LogCallback(string condition, string stackTrace, LogType type)
        {
            // Warnings, asserts and plain logs are ignored.
            if (type != LogType.Error && type != LogType.Exception)
            {
                return;
            }

            _errorsCount++;
            
            // Records the call path that reached this callback, in addition to the stackTrace
            // string Unity supplies.
            var st = new StackTrace();
            _fullLog += condition + "\n";
            _fullLog += "----------------------------\n";
            _fullLog += stackTrace;
            _fullLog += "----------------------------\n";
            _fullLog += $"{st}" + "\n\n";
        }
    }
}
