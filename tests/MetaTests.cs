using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belmera.Common.Audio;
using Belmera.Utils;
using RescueTeam.Profiles;
using RescueTeam.Sounds;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace RescueTeam.Tests
{
    /// <summary>
    /// Shared by the tests of players, menus, maps and extras: builds scene objects as a scene would hold them, and fails a
    /// test whose run logged an error or an exception (the stand-in logs what a Unity message throws).
    /// </summary>
    public abstract class MetaTestBase : TestBase
    {
        protected readonly List<string> Errors = new List<string>();
        protected MetaTestBase()
        {
            Application.logMessageReceived += OnLog;
        }

        private void OnLog(string message, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception) Errors.Add(message);
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            var errors = Errors.ToList();
            base.Dispose();
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        protected static PlayerProfile Player(string name = "Ann")
        {
            ProfileManager.Instance.SetActiveProfile<PlayerProfile>(name);
            return ProfileManager.Instance.GetActiveProfile<PlayerProfile>();
        }

        protected static PlayerProfile Active => ProfileManager.Instance.GetActiveProfile<PlayerProfile>();

        /// <summary>Quits as the player does (the profiles are saved on quit) and starts again on the same files.</summary>
        protected static void Restart()
        {
            Application.Quit();
            Engine.Reset();
        }

        protected static string ProfileFile(string name) => Path.Combine(ProfileManager.Instance.ProfilesPath, name + ".profile");

        /// <summary>An inactive object holding the components; activate it once its fields are set, as a loaded scene does.</summary>
        protected static GameObject Inactive(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var type in components) go.AddComponent(type);
            return go;
        }

        protected static T Child<T>(GameObject parent, string name = null) where T : Component
        {
            var child = new GameObject(name ?? typeof(T).Name);
            child.transform.SetParent(parent.transform, false);
            return child.AddComponent<T>();
        }

        protected static T Set<T>(T target, params (string Field, object Value)[] fields)
        {
            foreach (var (field, value) in fields) Engine.Set(target, field, value);
            return target;
        }

        protected static void Click(Component target) => ((IPointerClickHandler)target).OnPointerClick(new PointerEventData(null));

        protected static SceneField SceneName(string name) => Engine.Set(new SceneField(), "_sceneName", name);

        protected static Sprite Picture(string name)
        {
            var sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            sprite.name = name;
            return sprite;
        }

        protected static AudioClip Clip(string name, float seconds = 1f) => AudioClip.Create(name, (int)(1000 * seconds), 1, 1000, false);

        /// <summary>A sound played once at full base volume.</summary>
        protected static AudioData Sound(string name) => Set(Asset<AudioData>(name), ("_sound", Clip(name)), ("_volume", 1f), ("_loopDelay", -1f));

        /// <summary>The scene's audio manager with its music playing; it takes the active profile's volumes.</summary>
        protected static AudioManager Audio()
        {
            var go = Inactive("Audio", typeof(AudioManagerRescueTeam), typeof(SceneMusic));
            Set(go.GetComponent<SceneMusic>(), ("_musicClip", Clip("music", 100)), ("_musicVolume", 1f));
            go.SetActive(true);
            return go.GetComponent<AudioManager>();
        }

        protected static AudioSource Music(AudioManager audio) => audio.GetComponents<AudioSource>().First(s => s.clip?.name == "music");

        /// <summary>The playing sources other than the music.</summary>
        protected static IEnumerable<AudioSource> Sounds(AudioManager audio) =>
            audio.GetComponents<AudioSource>().Where(s => s.isPlaying && s.clip?.name != "music");

        /// <summary>Points the desktop folder at the test's own folder, as the user's desktop setting would.</summary>
        protected string Desktop()
        {
            var desktop = Path.Combine(DataFolder, "Desktop");
            Directory.CreateDirectory(desktop);
            File.WriteAllText(Path.Combine(DataFolder, "user-dirs.dirs"), $"XDG_DESKTOP_DIR=\"{desktop}\"\n");
            return desktop;
        }

        /// <summary>Long enough for a window to close and the next one to open.</summary>
        protected static void Settle() => Engine.RunSeconds(1.2f);
    }
}
