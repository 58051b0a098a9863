/*
 * Drives the player-selection screen. It lists profile entries, keeps CurrentNamePlayer as the
 * name the screen is working with, and creates, deletes, restores or activates profiles through
 * ProfileManager. Awake seeds the name from the active profile, and entries built in OnEnable
 * write it back when their toggle turns on. Create and delete refresh the two buttons, which cap
 * the list at 15 profiles and keep at least one. Warnings and the earlier window are reopened
 * through AnimationWindow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RescueTeam.Profiles;
using System.Linq;
using Belmera.Utils.Singleton;
using Belmera.Common.Audio;
using Belmera.Common.Localization;

namespace RescueTeam.PlayerManager
{
    public class PlayerManager : SceneSingleton<PlayerManager>
    {
        [SerializeField] private ToggleGroup _toggleGroup;
        [SerializeField] private GameObject _warningWindow;
        [SerializeField] private Text _warningText;
        [SerializeField] private Button btnCreate;
        [SerializeField] private Button btnDelete;

        private GameObject _previousWindow;
        public string CurrentNamePlayer { get; set; }
        [SerializeField] private GameObject _player;

        private List<GameObject> _playersGameObject;

        protected override void Awake()
        {
            base.Awake();
            // No null check on the active profile, so one must be active by the time this object
            // wakes.
            CurrentNamePlayer = SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().PlayerName;
        }

        public void OnEnable()
        {
            var playerNames = SceneSingleton<ProfileManager>.Instance.GetProfileNames();

            _playersGameObject = new List<GameObject>();

            foreach (var playerName in playerNames)
            {
                GameObject player = Instantiate(_player, transform);
                _playersGameObject.Add(player);
                player.GetComponent<Player>().Init(playerName, _toggleGroup);
                // Falls back to the first listed name only when no current name is set.
                if (CurrentNamePlayer == null) CurrentNamePlayer = player.GetComponent<Player>().PlayerName;
                player.SetActive(true);
            }
        }

        private void OnDisable()
        {
            _playersGameObject.ForEach(Destroy);
        }

        public void DeletePlayer()
        {

            List<string> playerNames = SceneSingleton<ProfileManager>.Instance.GetProfileNames();

            // If the current profile is first, i becomes 2 so index 1 takes over; otherwise the
            // previous entry does. Example: with A,B,C, deleting A picks B, and deleting C also
            // picks B.
            int i = playerNames.IndexOf(CurrentNamePlayer);
            if (i == 0) i = 2;

            // Read before deletion, while the indices still match the old list.
            string oldPlayer = playerNames[i - 1];
            SceneSingleton<ProfileManager>.Instance.DeleteProfile(CurrentNamePlayer);
            CurrentNamePlayer = oldPlayer;
            SceneSingleton<ProfileManager>.Instance.SetActiveProfile<PlayerProfile>(CurrentNamePlayer);

            // playerNames is the manager's own list, so the count no longer includes the removed
            // profile.
            if (playerNames.Count <= 15) btnCreate.interactable = true;
            else btnCreate.interactable = false;

            // Delete is disabled once one profile remains; CreatePlayer and CreateCorruptedPlayer
            // enable it again when more than one exists.
            if (playerNames.Count == 1) btnDelete.interactable = false;
        }

        public void CreatePlayer(Text name)
        {
            // A rejected name shows a warning and leaves profiles and buttons unchanged.
            if (!IsValidPlayerName(name)) return;
            // The new name is set as the active profile; no separate create call is made here.
            SceneSingleton<ProfileManager>.Instance.SetActiveProfile<PlayerProfile>(name.text);
            CurrentNamePlayer = name.text;
            List<string> playerNames = SceneSingleton<ProfileManager>.Instance.GetProfileNames();
            btnDelete.interactable = playerNames.Count > 1;
            // Create stays enabled until the count is exactly 15.
            btnCreate.interactable = playerNames.Count != 15;
        }

        /// <summary>
        /// Activates the profile under the current ActiveProfileName and clears PlayerCorrupted,
        /// then refreshes the buttons the same way CreatePlayer does.
        /// </summary>
        public void CreateCorruptedPlayer()
        {
            string name = SceneSingleton<ProfileManager>.Instance.ActiveProfileName;
            SceneSingleton<ProfileManager>.Instance.SetActiveProfile<PlayerProfile>(name);
            SceneSingleton<ProfileManager>.Instance.PlayerCorrupted = false;
            CurrentNamePlayer = name;
            List<string> playerNames = SceneSingleton<ProfileManager>.Instance.GetProfileNames();
            btnDelete.interactable = playerNames.Count > 1;
            btnCreate.interactable = playerNames.Count != 15;
        }

        public void ChoosePlayer()
        {
            // Takes the first active toggle in the group; one must be on, since First throws on an
            // empty sequence.
            var currentToggle = _toggleGroup.ActiveToggles().First().gameObject.GetComponent<Player>();

            SceneSingleton<ProfileManager>.Instance.SetActiveProfile<PlayerProfile>(currentToggle.PlayerName);

            // Volumes and full screen are applied from the newly active profile, so they follow
            // the chosen player.
            SceneSingleton<AudioManager>.Instance.SetMusicVolume(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().MusicVolume);
            SceneSingleton<AudioManager>.Instance.SetSoundVolume(SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().SoundVolume);

            SceneSingleton<ProfileManager>.Instance.GetActiveProfile<PlayerProfile>().FullScreenOn();
        }

        private bool IsValidPlayerName(Text Name)
        {
            // The existence check runs before the blank check, so a blank name that matches an
            // existing profile reports the exist error.
            if(SceneSingleton<ProfileManager>.Instance.CheckExistNameProfile(Name.text))
            {
                SetWarningWindow("ErrorPlayerExist");
                return false;
            }
            else if (string.IsNullOrWhiteSpace(Name.text))
            {
                SetWarningWindow("ErrorEmptyPlayerName");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Must be called before SetActivePreviousWindow, which reopens this window.
        /// </summary>
        public void SetPreviousWindow(GameObject previousWindow)
        {
           _previousWindow = previousWindow;
        }

        public void SetActivePreviousWindow()
        {
            SceneSingleton<AnimationWindow>.Instance.Open(_previousWindow); 
        }

        private void SetWarningWindow(string message)
        {
            _warningText.text = SceneSingleton<LocalizationManager>.Instance.GetString(message);
            SceneSingleton<AnimationWindow>.Instance.Open(_warningWindow);
        }

        protected override void Init()
        {
           
        }
    }
}
