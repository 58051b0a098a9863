using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belmera.Common.Audio;
using RescueTeam.Profiles;
using RescueTeam.Sounds;
using UnityEngine;

namespace RescueTeam.Tests
{
    /// <summary>
    /// Shared by the tests of players, menus, maps, extras and the level's screens: the player's profile, the scene's
    /// audio manager and the desktop folder.
    /// </summary>
    public abstract class MetaTestBase : TestBase
    {
        protected static PlayerProfile Player(string name = "Ann")
        {
            ProfileManager.Instance.SetActiveProfile<PlayerProfile>(name);
            return Active;
        }

        protected static PlayerProfile Active => ProfileManager.Instance.GetActiveProfile<PlayerProfile>();

        /// <summary>Quits as the player does (the profiles are saved on quit) and starts again on the same files.</summary>
        protected static void Restart()
        {
            Application.Quit();
            Engine.Reset();
        }

        protected static string ProfileFile(string name) => Path.Combine(ProfileManager.Instance.ProfilesPath, name + ".profile");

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
