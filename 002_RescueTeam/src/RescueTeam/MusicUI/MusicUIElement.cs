/*
 * One row in the music list. It shows the localized track name, loads the track's .ogg from
 * streaming assets into an AudioClip, and forwards its two toggles to MusicUIController: play
 * state goes to PlayMusic and selection to SelectedMusic. Init must run after instantiation, since
 * it also joins the play toggle to the controller's ToggleGroup.
 */
using UnityEngine;
using UnityEngine.UI;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;

namespace RescueTeam.MusicUI
{
    public class MusicUIelement : MonoBehaviour
    {
        [SerializeField] private Text _clipName;
        [SerializeField] private AudioClip audio;
        /// <summary>
        /// Raw name, used both as the locale key and as the file stem for loading and downloading.
        /// </summary>
        private string _fileName;
        public Toggle ToggleSelects;
        public Toggle TogglePlay;
        private string bonus = "Bonus/Music";
        public string FileName => _fileName;

        public void Init(string name)
        {
            _fileName = name;
            _clipName.text = SceneSingleton<LocalizationManager>.Instance.GetString(name);

            string sourcePath = System.IO.Path.Combine(Application.streamingAssetsPath, bonus, name + ".ogg");
            // The clip is taken straight from the request, without waiting for it to finish.
            var loader = new WWW("file://" + sourcePath);
            audio = loader.GetAudioClip();

            TogglePlay.onValueChanged.AddListener(value => {
                SceneSingleton<MusicUIController>.Instance.PlayMusic(value, audio);
            });

            ToggleSelects.onValueChanged.AddListener(value => {
                SceneSingleton<MusicUIController>.Instance.SelectedMusic(this);
            });
            TogglePlay.group = SceneSingleton<MusicUIController>.Instance.ToggleGroup;
        }
    }
}
