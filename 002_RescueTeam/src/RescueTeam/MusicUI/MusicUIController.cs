/*
 * Lists the configured music tracks, plays a preview of one at a time, tracks which tracks are
 * ticked for download, and copies the ticked files from streaming assets to a desktop folder.
 * Start creates one element per MusicObj and passes it the clip name. Each element's play toggle
 * calls PlayMusic, and its select toggle calls SelectedMusic. The play toggles share ToggleGroup,
 * so at most one is on at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;
using System.IO;

namespace RescueTeam.MusicUI
{
    [CreateAssetMenu(menuName = "Bonus/Music", fileName = "Music")]
    public class MusicObj : ScriptableObject
    {
        public string AudioClipName;
    }

    public class MusicUIController : SceneSingleton<MusicUIController>
    {
        /// <summary>
        /// Assigned by each element to its play toggle during Init.
        /// </summary>
        public ToggleGroup ToggleGroup;
        public AudioSource AusioSource;
        /// <summary>
        /// Elements whose select toggle is on, in the order they were ticked.
        /// </summary>
        public List<MusicUIelement> selectedMusic;

        [SerializeField] private List<MusicObj> _music;
        [SerializeField] private GameObject _musicPrefab;
        [SerializeField] private Transform _musicParent;
        [SerializeField] private Button _downloadBtn;
        [SerializeField] private Text _path;

        string sourcePath;
        string targetPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
        string bonusPath = "Bonus";
        string musicPath = "Music";

        string _targetFolder = "RescueTeam8_Downloads";

        protected override void Init() { }

        private void Start()
        {
            foreach (var music in _music)
            {
                var musicObject = Instantiate(_musicPrefab, _musicParent);
                var musicElem = musicObject.GetComponent<MusicUIelement>();
                musicElem.Init(music.AudioClipName);
            }
        }
        /// <summary>
        /// Adds or removes the element by ToggleSelects.isOn, then enables download only while at
        /// least one track is selected. Example: two ticked then both unticked leaves 0 and
        /// disables the button.
        /// </summary>
        public void SelectedMusic(MusicUIelement sound)
        {
            if (sound.ToggleSelects.isOn) selectedMusic.Add(sound);
            else selectedMusic.Remove(sound);

            if (selectedMusic.Count != 0) _downloadBtn.interactable = true;
            else _downloadBtn.interactable = false;
        }

        /// <summary>
        /// A true state swaps in the given clip and starts playback. A false state clears the clip
        /// and stops the source.
        /// </summary>
        public void PlayMusic(bool state, AudioClip audio)
        {
            Debug.Log(audio.loadState);

            if (state)
            {
                AusioSource.clip = audio;
                AusioSource.Play();
            }
            else
            {
                AusioSource.clip = null;
                AusioSource.Stop();
            }

        }

        [ContextMenu("DownloadArts")]
        public void DownloadMusic()
        {
            // Target is RescueTeam8_Downloads/Music on the desktop; it is created if absent.
            string folderPath = Path.Combine(targetPath, _targetFolder + Path.DirectorySeparatorChar + musicPath);
            // Pads each separator with two spaces on both sides for display.
            _path.text = folderPath.Replace(Path.DirectorySeparatorChar.ToString(), "  " + Path.DirectorySeparatorChar + "  ");
            if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
            foreach (MusicUIelement music in selectedMusic)
            {
                // Source is Bonus/Music/<FileName>.mp3 under streaming assets; the copy below
                // overwrites any existing file.
                sourcePath = Path.Combine(Application.streamingAssetsPath + '/', bonusPath + '/' + musicPath + '/' + music.FileName + ".mp3");
                string destPath = Path.Combine(folderPath, "RescueTeam8_" + music.FileName + ".mp3");
                File.Copy(sourcePath, destPath, true);
            }
        }
    }
}
