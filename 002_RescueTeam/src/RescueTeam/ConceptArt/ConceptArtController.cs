/*
 * Builds a list of concept-art entries from the configured assets, tracks which ones the player
 * ticks, and copies the ticked images from streaming assets into a folder on the desktop. Start
 * creates one prefab per asset and passes it the icon and name. Each entry's toggle calls
 * SelectedArt, which keeps selectedArts in step and enables the download button only while the
 * list is non-empty. DownloadArts builds the target folder, shows its path, creates it if needed,
 * then copies each selected file and overwrites any earlier copy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Belmera.Common.Localization;
using Belmera.Utils.Singleton;

namespace RescueTeam.ConceptArt
{
    [CreateAssetMenu(menuName = "Bonus/ConceptArt", fileName = "ConceptArt")]
    public class ConceptArtObj : ScriptableObject
    {
        public string ArtName;
        public Sprite icon;
    }

    public class ConceptArtController : SceneSingleton<ConceptArtController>
    {
        [SerializeField] private List<ConceptArtObj> _conceptArts;
        [SerializeField] private GameObject _conceptArtPrefab;
        [SerializeField] private Transform _conceptArtParent;
        [SerializeField] private Button _downloadBtn;
        [SerializeField] private Text _path;

        public List<ConceptArtUI> selectedArts;

        string sourcePath;
        /// <summary>
        /// Resolved once, when the controller's fields are initialized.
        /// </summary>
        string targetPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
        string bonusPath = "Bonus";
        string artPath = "Art";

        /// <summary>
        /// Subfolder under the desktop; the art goes into _targetArt inside it.
        /// </summary>
        string _targetFolder = "RescueTeam8_Downloads";
        string _targetArt = "ART";

        protected override void Init() { }

        private void Start()
        {
            foreach (var art in _conceptArts)
            {
                var conceptArtObject = Instantiate(_conceptArtPrefab, _conceptArtParent);
                var conceptArtUI = conceptArtObject.GetComponent<ConceptArtUI>();
                conceptArtUI.Init(art.icon, art.ArtName);
            }
        }

        /// <summary>
        /// Reads the toggle state after it changes: on adds the entry, off removes it. Example:
        /// tick two, untick one, and the count is 1, so the button stays enabled.
        /// </summary>
        public void SelectedArt(ConceptArtUI art)
        {

            if (art.Toggle.isOn) selectedArts.Add(art);
            else selectedArts.Remove(art);

            if (selectedArts.Count != 0) _downloadBtn.interactable = true;
            else _downloadBtn.interactable = false;
        }

        [ContextMenu("DownloadArts")]
        public void DownloadArts()
        {
            string folderPath = Path.Combine(targetPath, _targetFolder + Path.DirectorySeparatorChar + _targetArt);
            // Shown path pads every separator with two spaces on each side, so "a/b" reads "a  /
            // b".
            _path.text = folderPath.Replace(Path.DirectorySeparatorChar.ToString(), "  " + Path.DirectorySeparatorChar + "  ");
            if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
            foreach (ConceptArtUI art in selectedArts)
            {
                // Source is Bonus/Art/<ArtName>.png under streaming assets.
                sourcePath = Path.Combine(Application.streamingAssetsPath + '/', bonusPath + '/' + artPath + '/' + art.ArtName + ".png");
                string destPath = Path.Combine(folderPath, "RescueTeam8_" + art.ArtName + ".jpg");
                // Overwrite is true, so downloading again replaces files already in the folder.
                File.Copy(sourcePath, destPath, true);
            }
        }
    }
}
