/*
 * Allows one running copy by holding an exclusive lock on a file in the profiles folder. If the
 * lock is taken, the game moves on to the screen-size scene; otherwise it quits. The object
 * persists across scene loads, and destroying it kills the process outside the editor.
 */
using System.IO;
using RescueTeam.Profiles;
using Belmera.Common.SceneManagement;
using Belmera.Utils.Singleton;
using UnityEngine;

namespace RescueTeam.Splash
{
    public class KillManager : MonoBehaviour
    {
        /// <summary>
        /// Kept open for the object's lifetime so the FileShare.None lock stays in force while the
        /// game runs.
        /// </summary>
        private Stream _stream;

        private void Start()
        {
            DontDestroyOnLoad(gameObject);

            string path = Path.Combine(SceneSingleton<ProfileManager>.Instance.ProfilesPath, "unique.tmp");

            try
            {
                _stream = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);

                if (_stream.CanWrite)
                {
                    SceneSingleton<SceneSwitcher>.Instance.SwitchScene("ScreenSizeManager");
                }
                else
                {
                    Application.Quit();
                }
            }
            catch (System.Exception)
            {
                // Opening a file that another process holds without sharing throws, so a second
                // copy ends up here and quits.
                Application.Quit();
            }
        }

        private void OnDestroy()
        {
            if (Application.isEditor) return;

            // Killing the process is skipped in the editor, where it would end the editor itself.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }
}
